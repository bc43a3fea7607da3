using UnityEngine;

/// <summary>
/// One achievement row: its name, description and a reward button once completed.
/// </summary>
public class AchievementSlot : MonoBehaviour
{
	public AchievementInfo m_info;
	public UILabel m_lblName;
	public UILabel m_lblDesc;
	public GameObject m_btnReward;

	public void SetData(AchievementInfo info)
	{
		m_info = info;
		if (m_lblName != null)
			m_lblName.text = LocalizeManager.Translate(info.Name);
		if (m_lblDesc != null)
			m_lblDesc.text = LocalizeManager.Translate(info.Desc);
		if (m_btnReward != null)
			m_btnReward.SetActive(AchievementManager.CurState(info) == AC_CurType.COMPLETED);
	}
}
