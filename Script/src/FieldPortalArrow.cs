/*
 * Arrow that shows a field name, with OnDestroy replaced by a method that does nothing.
 */
using UnityEngine;

public class FieldPortalArrow : FieldFollowArrow<FieldPortalArrow>
{
	protected override void OnDestroy ()
	{
	}

	public void SetFieldName(string name)
	{
		m_NameLabel.text = name;
	}
}
