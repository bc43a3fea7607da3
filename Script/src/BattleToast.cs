/*
 * Timed battle toast. Show stores the callbacks and starts Appear, which waits 0.2 s, shows the
 * effect, waits 0.5 s and runs Disappear. Disappear starts the show-complete callback, waits 1 s
 * and runs Complete. Complete starts the hide-complete callback, waits one frame and hides,
 * destroying the effect.
 */
using UnityEngine;
using System.Collections;

public class BattleToast : Panel
{
	public GameObject m_goEffect;

	/// <summary>
	/// 보여진 후(이펙트 사라짐) 다음일을 진행할때.
	/// </summary>
	public override void Show (System.Func<IEnumerator> onHide_Complete)
	{
		A2X.Log("Show BattleToast");

		this.onHide_Complete = onHide_Complete;
		
		StartCoroutine(Appear());
	}

	/// <summary>
	/// OnShow:보여지는 시간 없이 함수 작동, OnHide:사라진 후 중간 시간 없이 작동.
	/// </summary>
	public override void Show (System.Func<IEnumerator> onShow_Complete, System.Func<IEnumerator> onHide_Complete)
	{
		A2X.Log("Show BattleToast");

		this.onShow_Complete = onShow_Complete;
		this.onHide_Complete = onHide_Complete;
		
		StartCoroutine(Appear());
	}

	protected override IEnumerator Appear()
	{
		yield return new WaitForSeconds(0.2f);

		m_goEffect.SetActive(true);

		if(onShow_Start != null)
		{
			StartCoroutine(onShow_Start());
		}

		yield return new WaitForSeconds(0.5f);
		
		StartCoroutine(Disappear());
	}

	protected override IEnumerator Disappear ()
	{
		if(onShow_Complete != null)
		{
			StartCoroutine(onShow_Complete());
		}

		yield return new WaitForSeconds(1f);
		
		StartCoroutine(Complete());
	}

	protected override IEnumerator Complete ()
	{
		if(onHide_Complete != null)
		{
			StartCoroutine(onHide_Complete());
		}

		yield return null;
		
		Hide();
	}

	public override void Hide ()
	{
		base.Hide ();

		// The effect is destroyed rather than hidden, so it must be provided again before the next
		// show; BattleStart creates a new one in each Appear.
		Destroy(m_goEffect);
	}
}
