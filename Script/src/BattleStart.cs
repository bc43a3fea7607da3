/*
 * Battle-start toast: it creates its effect hidden and plays the start sound, then the base toast
 * timing shows the effect.
 */
using UnityEngine;
using System.Collections;

public class BattleStart : BattleToast
{
	protected override IEnumerator Appear()
	{
		m_goEffect = NGUIScene.AddChild("Prefabs/In_Asset/Effect/UI_BattleStart", transform);
		m_goEffect.SetActive(false);

		AudioLive.PlayClip("Battle_Start", true);

		yield return base.Appear();
	}
}
