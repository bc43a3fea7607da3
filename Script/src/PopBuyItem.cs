/// <summary>
/// Buy-item popup: Pop creates it, and SetData shows the material icon with count 1 and a localized
/// needed-count line built from nC; OnClickBuy only writes a log line.
/// </summary>
public class PopBuyItem : A2X_PopupBase
{
	public MaterialIcon	m_materialIcon;
	public UILabel		m_lblCount;
	public UILabel		m_lblPrice;

	public static void Pop(MaterialInfo mInfo, int nC)
	{
		var pop = AddUI<PopBuyItem>("Prefabs/In_Asset/NGUI/_BaseObj/PopBuyItem");
		pop.SetData(mInfo, nC);
	}

	void Start () {
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	// 등급 정보 설정
	public void SetData(MaterialInfo info, int nC)
	{
		m_materialIcon.SetData(info, 1);
		m_lblCount.text = LocalizeManager.Translate("KEY_NeedCount") + " : " + nC.ToString();
	}

	public void OnClickBuy()
	{
		A2X.Log("PopBuyItem : OnClickBuy");
	}

}
