/// <summary>
/// Shows the result of an equipment draw: a static Pop loads the popup prefab, stores it in
/// m_Instance, fills it through SetData and optionally raises its panel depth one above goUnder.
/// SetData picks the title words from the item's static grade, moves the title root to fit them,
/// fills the icon, name and grade star, and decides whether the New mark shows. Start plays a
/// summon sound after a 0.7 second delay. OnDestroy runs the onEnd callback that SetData stored, so
/// the caller learns when the popup is gone.
/// </summary>
public class PopItemGachaResult : A2X_PopupBase
{
	private System.Action m_onEnd;

	public EquipInvenIcon m_icon;

	public UILabel m_nameLabel;

	public UIWidget m_txtRoot;

	public UnityEngine.GameObject m_txtrSuper;

	public UnityEngine.GameObject m_txtrRare;

	public UnityEngine.GameObject m_txtrGet;

	public UnityEngine.GameObject m_txtrNew;

	public UnityEngine.GameObject[] m_Stars;

	public static PopItemGachaResult m_Instance;

	public static PopItemGachaResult Pop(EquipInvenItem item, string subType, System.Action onEnd, UnityEngine.GameObject goUnder = null)
	{
		PopItemGachaResult popup = A2X_UI_Base.AddUI<PopItemGachaResult>("Prefabs/In_Asset/NGUI/Gacha/PopItemGachaResult", true);
		m_Instance = popup;
		// SetData runs before the depth change, so the popup's widgets are filled before they are
		// layered over goUnder.
		m_Instance.SetData(item, subType, onEnd);
		if (goUnder != null)
		{
			UI_Utill.SetPanelDepthUp(goUnder, popup.gameObject, 1, true);
		}
		return m_Instance;
	}

	public static PopItemGachaResult Pop(EquipInvenItem item, bool isNew, string subType, System.Action onEnd, UnityEngine.GameObject goUnder = null)
	{
		PopItemGachaResult popup = A2X_UI_Base.AddUI<PopItemGachaResult>("Prefabs/In_Asset/NGUI/Gacha/PopItemGachaResult", true);
		m_Instance = popup;
		// Unlike the other Pop, the caller's isNew decides the New mark instead of the inventory
		// lookup.
		m_Instance.SetData(item, subType, isNew, onEnd);
		if (goUnder != null)
		{
			UI_Utill.SetPanelDepthUp(goUnder, popup.gameObject, 1, true);
		}
		return m_Instance;
	}

	private void Awake()
	{
	}

	private void Start()
	{
		DelayedCall.delayCall(0.7f, delegate()
		{
			AudioLive.PlayFxMusic("UI_Summon_Monster", false);
		}, null);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.m_onEnd != null)
		{
			this.m_onEnd();
		}
	}

	public void SetData(EquipInvenItem item, string subType, bool isNew, System.Action onEnd)
	{
		// The shared SetData sets m_txtrNew at its end; the branch below runs afterwards and so
		// overrides that result.
		this.SetData(item, subType, onEnd);
		if (isNew)
		{
			this.m_txtrNew.gameObject.SetActive(true);
		}
		else
		{
			this.m_txtrNew.gameObject.SetActive(false);
		}
	}

	public void SetData(EquipInvenItem item, string subType, System.Action onEnd)
	{
		this.m_onEnd = onEnd;
		EquipItemBase staticInfo = (EquipItemBase)item.GetStaticInfo();
		// The title root is moved only along x; a grade of 0 or below matches no branch and keeps
		// the prefab's position.
		UnityEngine.Vector3 localPosition = this.m_txtRoot.transform.localPosition;
		// Grades 1 and 2 show only the Get word, grade 3 adds Rare, and 4 or more adds Super. Each
		// longer title moves the root further right: x is -10, 139 or 285.
		if (staticInfo.Grade == 1 || staticInfo.Grade == 2)
		{
			this.m_txtrSuper.gameObject.SetActive(false);
			this.m_txtrRare.gameObject.SetActive(false);
			this.m_txtrGet.gameObject.SetActive(true);
			if (!PlayerInventory.IsOwnedItem(InvenItem.GetType(item), staticInfo.Id))
			{
				this.m_txtrNew.gameObject.SetActive(true);
			}
			else
			{
				this.m_txtrNew.gameObject.SetActive(false);
			}
			localPosition.x = -10f;
		}
		else if (staticInfo.Grade == 3)
		{
			this.m_txtrSuper.gameObject.SetActive(false);
			this.m_txtrRare.gameObject.SetActive(true);
			this.m_txtrGet.gameObject.SetActive(true);
			if (!PlayerInventory.IsOwnedItem(InvenItem.GetType(item), staticInfo.Id))
			{
				this.m_txtrNew.gameObject.SetActive(true);
			}
			else
			{
				this.m_txtrNew.gameObject.SetActive(false);
			}
			localPosition.x = 139f;
		}
		else if (staticInfo.Grade >= 4)
		{
			this.m_txtrSuper.gameObject.SetActive(true);
			this.m_txtrRare.gameObject.SetActive(true);
			this.m_txtrGet.gameObject.SetActive(true);
			if (!PlayerInventory.IsOwnedItem(InvenItem.GetType(item), staticInfo.Id))
			{
				this.m_txtrNew.gameObject.SetActive(true);
			}
			else
			{
				this.m_txtrNew.gameObject.SetActive(false);
			}
			localPosition.x = 285f;
		}
		this.m_txtRoot.transform.localPosition = localPosition;
		this.m_icon.SetData(item);
		this.m_nameLabel.text = staticInfo.Name;
		// Stars are indexed from zero, so grade 3 turns on m_Stars[2]. Stars switched on by an
		// earlier SetData are not switched off here.
		this.m_Stars[staticInfo.Grade - 1].SetActive(true);
		// This assignment comes last, so it decides the New mark. The IsOwnedItem result set
		// inside the grade branches is replaced by whether GetItemByID finds the item id.
		if (PlayerInventory.GetItemByID(staticInfo.Id) == null)
		{
			this.m_txtrNew.gameObject.SetActive(true);
		}
		else
		{
			this.m_txtrNew.gameObject.SetActive(false);
		}
	}

	public void OnClick2D_3D()
	{
	}
}
