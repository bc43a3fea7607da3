/*
 * Shows field-boss progress as a fill bar, a percentage and a moving arrow, and shows a message
 * while the bar is full but the boss has not spawned. The message is hidden through the second
 * WaitCallback delegate.
 */
using UnityEngine;

public class FieldBossGauge : MonoBehaviour
{
	public UISprite m_Gauge;
	public GameObject m_ArrowDummy;
	public UILabel m_Rate;
	public UILabel m_Msg;

	public void SetGauge(float gauge)
	{
		// The percentage is truncated, so 0.257 shows "25%".
		m_Gauge.fillAmount = gauge;
		m_Rate.text = ((int)(gauge * 100)) + "%";
		
		Vector3 barPos = m_Gauge.transform.localPosition;
		int width = m_Gauge.width;
		// Maps 0..1 across the bar, measured from its centre. For width 200 and gauge 0.25:
		// 200*0.25 - 100 = -50.
		int x = (int)(width * gauge - width / 2);
		m_ArrowDummy.transform.localPosition = barPos + Vector3.right * x;

		// The activeSelf check keeps repeated full-gauge updates from subscribing again while the
		// message is already shown.
		if(gauge >= 1 && RandomTile.ms_Instance.IsBossSpawn == false && m_Msg.gameObject.activeSelf == false)
		{
			m_Msg.gameObject.SetActive(true);
			WaitCallback.Subscribe(()=>
			{
				// Reports true once this component is destroyed, the RandomTile instance is gone,
				// or the boss has spawned.
				if(this == null)
					return true;

				if(RandomTile.ms_Instance == null || RandomTile.ms_Instance.IsBossSpawn)
					return true;

				return false;
			},
			()=>
			{
				if(this != null && m_Msg != null)
					m_Msg.gameObject.SetActive(false);
			});
		}
	}
}
