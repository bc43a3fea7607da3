/// <summary>
/// Shows an equipment upgrade result. SetData picks title words from how many levels were gained,
/// then rolls the item back and shows its old state. After a 2.3 second delay it puts the new
/// values back and refreshes the display. Awake hides the UserGoodsInfo object while the popup
/// exists. OnDestroy shows it again and then runs the stored onEnd callback.
/// </summary>
public class PopItemReinforceResult : A2X_PopupBase
{
	private System.Action m_onEnd;

	public EquipInvenIcon m_icon;

	public UILabel m_level;

	public UIWidget m_txtRoot;

	public UnityEngine.GameObject m_txtrUltra;

	public UnityEngine.GameObject m_txtrSuper;

	public UnityEngine.GameObject m_txtrSuccess;

	public UILabel m_labelStat;

	public static PopItemReinforceResult m_Instance;

	public static PopItemReinforceResult Pop(EquipInvenItem item, Dalsanex.Net.Constants.ItemQualitys beforeQuality, int offset, System.Action onEnd, UnityEngine.GameObject goUnder = null)
	{
		PopItemReinforceResult popup = A2X_UI_Base.AddUI<PopItemReinforceResult>("Prefabs/In_Asset/NGUI/Gacha/PopItemReinforceResult", true);
		m_Instance = popup;
		m_Instance.SetData(item, beforeQuality, offset, onEnd);
		if (goUnder != null)
		{
			UI_Utill.SetPanelDepthUp(goUnder, popup.gameObject, 1, true);
		}
		return m_Instance;
	}

	private void Awake()
	{
		if (UserGoodsInfo.instance != null)
		{
			UserGoodsInfo.instance.gameObject.SetActive(false);
		}
	}

	private void Start()
	{
		AudioLive.PlayFxMusic("summon", false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (UserGoodsInfo.instance != null)
		{
			UserGoodsInfo.instance.gameObject.SetActive(true);
		}
		if (this.m_onEnd != null)
		{
			this.m_onEnd();
		}
	}

	public void SetData(EquipInvenItem item, Dalsanex.Net.Constants.ItemQualitys beforeQuality, int offset, System.Action onEnd)
	{
		this.m_onEnd = onEnd;
		UnityEngine.Vector3 localPosition = this.m_txtRoot.transform.localPosition;
		// An offset of 1 shows only Success, and 2 adds Super. Any other value, including 0 or a
		// negative number, shows Ultra, Super and Success. The title root's x grows with the
		// title: 95, 275 or 417.
		if (offset == 1)
		{
			this.m_txtrUltra.gameObject.SetActive(false);
			this.m_txtrSuper.gameObject.SetActive(false);
			this.m_txtrSuccess.gameObject.SetActive(true);
			localPosition.x = 95f;
		}
		else if (offset == 2)
		{
			this.m_txtrUltra.gameObject.SetActive(false);
			this.m_txtrSuper.gameObject.SetActive(true);
			this.m_txtrSuccess.gameObject.SetActive(true);
			localPosition.x = 275f;
		}
		else
		{
			this.m_txtrUltra.gameObject.SetActive(true);
			this.m_txtrSuper.gameObject.SetActive(true);
			this.m_txtrSuccess.gameObject.SetActive(true);
			localPosition.x = 417f;
		}
		this.m_labelStat.text = string.Empty;
		this.m_txtRoot.transform.localPosition = localPosition;
		// The item itself is changed here: its new quality is saved, and its quality and level are
		// set back to the old values. The delayed call restores them, so the item holds the old
		// state for 2.3 seconds.
		Dalsanex.Net.Constants.ItemQualitys quality = item.Quality;
		item.Quality = beforeQuality;
		item.ItemLv = item.ItemLv - offset;
		this.m_icon.SetData(item);
		// Level 0 shows no label. For example, a +5 item with offset 2 first shows +3.
		if (item.ItemLv == 0)
		{
			this.m_level.text = string.Empty;
		}
		else
		{
			this.m_level.text = "+" + item.ItemLv.ToString();
		}
		// The wait indicator is shown for the length of the delay and hidden again inside the
		// delayed call.
		WaitPrgs.show(false, false);
		DelayedCall.delayCall(2.3f, delegate()
		{
			WaitPrgs.hide();
			item.Quality = quality;
			// Adding the offset back undoes the subtraction above. In the example, +3 returns to
			// +5, and the label shows "+5" with no check for 0.
			item.ItemLv = item.ItemLv + offset;
			this.m_level.text = "+" + item.ItemLv.ToString();
			this.m_icon.SetData(item);
			// The weapon effect plays only when the item is equipped on an ally.
			CAlly equipedActor = item.GetEquipedActor();
			if (equipedActor != null)
			{
				equipedActor.WeaponEffect();
			}
		}, null);
	}
}
