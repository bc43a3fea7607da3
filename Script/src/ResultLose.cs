/*
 * A battle-lose toast that adds a hidden lose effect under itself before running the base appear
 * sequence.
 */
using UnityEngine;
using System.Collections;

public class ResultLose : BattleToast
{
	override protected IEnumerator Appear()
	{
		m_goEffect = NGUIScene.AddChild("Prefabs/In_Asset/Effect/UI_BattleLose", this.transform);
		m_goEffect.SetActive(false);
		yield return base.Appear();
	}
}
