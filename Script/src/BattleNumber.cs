/*
 * One digit of a floating battle number. Awake keeps the prefab sprite name's prefix before the
 * first underscore, and SetNum appends the digit to that prefix.
 */
using UnityEngine;

public class BattleNumber : MonoBehaviour
{
	public UISprite m_NumSprite;

	//prefab의 스프라이트 이름을 미리 구해 놓음.
	private string m_DefaultName = string.Empty;

	private void Awake()
	{
		// For example, a prefab sprite named "dmg_0" gives "dmg", so SetNum(7) selects "dmg_7".
		m_DefaultName = m_NumSprite.spriteName.Split ('_')[0];
	}

	/// <summary>
	/// 숫자넣기.
	/// </summary>
	public void SetNum(int num)
	{
		m_NumSprite.spriteName = m_DefaultName + "_" + num;
	}

	public void SetShadow(bool isShadow)
	{
		m_NumSprite.color = isShadow ? Color.gray : Color.white;
	}

	public void PlayAnimation()
	{
		// Unity Animation
		Animation animation = gameObject.GetComponentInChildren<Animation>();
		if ( animation )
		{
			animation.Play();
		}

		// NGUI Tween
		UITweener[] uiTweens = gameObject.GetComponentsInChildren<UITweener>();

		foreach ( UITweener uiTween in uiTweens )
		{
			uiTween.ResetToBeginning();
			uiTween.PlayForward(false);
		}
	}
}
