/*
 * A battle-win toast that adds a hidden win effect before the base appear sequence and plays a win
 * sound when shown.
 */
using UnityEngine;
using System.Collections;

public class ResultWin : BattleToast
{
	override protected IEnumerator Appear()
	{
		m_goEffect = NGUIScene.AddChild("Prefabs/In_Asset/Effect/UI_BattleWin", this.transform);
		m_goEffect.SetActive(false);
		yield return base.Appear();
	}

	override public void Show( System.Func<IEnumerator> onHide_Complete )
	{
		// When the toast is inactive in the hierarchy, neither the sound nor the base Show runs.
		if( gameObject.activeInHierarchy == false)
			return;

		AudioLive.PlayClip("Battle_Win",true);
		base.Show(onHide_Complete);
	}
}
