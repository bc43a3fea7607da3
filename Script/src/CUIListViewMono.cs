using UnityEngine;

/// <summary>
/// CUIListView driven by overridden methods instead of delegates: GetItemCount gives the number
/// of entries and UpdateList fills a slot.
/// </summary>
public class CUIListViewMono : CUIListView
{
	public override void Init(int count = -1)
	{
		OnGetItemCount = GetItemCount;
		OnUpdateItem = UpdateList;
		base.Init(count);
	}

	public virtual int GetItemCount()
	{
		return 0;
	}

	protected virtual void UpdateList(int idx, GameObject listObj)
	{
	}
}
