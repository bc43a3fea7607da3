/*
 * Shows a dropped item as an icon that flies toward a counter. Create loads the prefab, parents it
 * under the dungeon gain-item panel or the GUI root, and hands off to SetData, which chooses the
 * art and the destination. PlayAnimation tosses the icon sideways; on request, a delayed
 * GoToItemBag then tweens it to its destination. At the end of that flight, OnIncEvent updates the
 * counter and the object is destroyed. Skip, and OnDestroy when removeDelayCallByTag returns true,
 * run OnIncEvent early so the drop is still counted.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class DropItemIcon : MonoBehaviour
{
	public DropItemIcon_Anim	m_AnimationEvent;
	public Vector3				m_StartPos;
	public Vector3				m_DestPos;

	public Animation			m_Animation;
	public UISprite				m_Icon;
	public UISprite				m_Bg;
	public UISprite				m_Frame;

	public TweenPosition		m_twPos;
	public TweenScale			m_twScale;

	public GameObject			m_rareEffectRoot;

	protected string m_Type;
	protected int m_Count;
	public static DropItemIcon Create(string id, string type, int count, Vector3 targetPos, int Quality)
	{
		// create
		string resPath = "Prefabs/In_Asset/UI/Dungeon/DropItemIcon";
		
		// 타입을 고쳐 본다.
		if (type == ItemTypes.Material.ToString()) {
			// Piece materials use a separate prefab whose path is the base path with "Piece"
			// appended.
			var data = MaterialData.GetData( id );
			if (data.Type == MaterialTypes.Piece.ToString()) {
				resPath += "Piece";
			}
		}

		Transform parent = null;
		// The gain-item panel is the parent only while a dungeon panel exists and has that UI;
		// otherwise the icon hangs off the GUI root.
		if (DungeonPanel.Instance != null && DungeonPanel.Instance.m_BattleGainItemUI != null) {
			parent = DungeonPanel.Instance.m_BattleGainItemUI.transform;
		} else {
			parent = NGUIScene.guiRoot.transform;
		}

		GameObject go = NGUIScene.AddChild(resPath, parent);
		DropItemIcon dropIcon = go.GetComponent<DropItemIcon>();

		Vector3 localPos = targetPos;
			// The world target is converted with WorldToLocalPoint and flattened to z 0 so the
			// icon sits on the UI plane.
			localPos = UI_Utill.WorldToLocalPoint( targetPos, null );
			localPos.z = 0;

		dropIcon.SetData (id, type, count, localPos, Quality);

		return dropIcon;
	}

	void Awake()
	{
	}
	void OnDestroy()
	{
		// A true result means a pending GoToItemBag call was cancelled, so the count is credited
		// here instead of at the end of the flight.
		if (DelayedCall.removeDelayCallByTag(this) == true) {
			OnIncEvent();
		}
	}
	
	public void ShowEffect(bool isShow)
	{
		m_rareEffectRoot.SetActive(isShow);
	}

	/// <summary>
	/// SetIcon must run first because the non-open-field branch below reads m_Type, which SetIcon
	/// assigns.
	/// </summary>
	public void SetData(string id, string type, int count, Vector3 startPos, int Quality)
	{
		SetIcon(type, id, Quality);

		m_StartPos	= startPos;
		transform.position = startPos;

		m_Count		= count;

		// In an open field with a bag selected, the target is the bag-count label. That is the
		// battle panel's label during battle, otherwise the dungeon panel's, and zero with a
		// logged error if neither panel exists.
		if (PopOpenFieldCharge.selectBag != null && DungeonScene.IsOpenField == true) {
			if (BattleManager.IsBattle == true && BattlePanel.Instance != null) {
				GameObject trsBag = BattlePanel.Instance.m_lblOpenFieldInvenCount.gameObject;
				m_DestPos	= trsBag.transform.position;
			} else if (DungeonPanel.Instance != null) {
				GameObject trsBag = DungeonPanel.Instance.m_lblOpenFieldInvenCount.gameObject;
				m_DestPos	= trsBag.transform.position;
			} else {
				A2X.LogError("!!??");
				m_DestPos	= Vector3.zero;
			}
		} else {
			if (DungeonPanel.Instance != null && DungeonPanel.Instance.m_BattleGainItemUI != null) {
				GameObject trsBag = DungeonPanel.Instance.m_BattleGainItemUI;
				BattleGainItemUI bgu = trsBag.GetComponent<BattleGainItemUI>();
				// Any other m_Type leaves m_DestPos at its previous value.
				if (m_Type == "Equip") {
					m_DestPos	= bgu.GetIconPosition(BattleGainItemUI.ItemTypes.Equipment);
				} else if (m_Type == "Material") {
					m_DestPos	= bgu.GetIconPosition(BattleGainItemUI.ItemTypes.Item);
				}
			}
		}
	}

	protected virtual void SetIcon(string type, string id, int Quality)
	{
		if (type == "Weapon") {
			m_Bg.gameObject.SetActive( true );
			m_Frame.gameObject.SetActive( true );
			var data	= WeaponData.GetData(id);
			m_Icon.atlas		= NGUIScene.GetAtlas(UI_Utill.GetItemAtlas(data));
			m_Icon.spriteName	= data.Icon;
			// The quality argument is narrowed to a byte before becoming ItemQualitys; the
			// material branch instead takes quality from its own data and ignores the argument.
			m_Bg.spriteName		= BaseIcon.GetBGSpriteNameByQuality((ItemQualitys)(byte)Quality);
			m_Frame.spriteName	= BaseIcon.GetFrameSpriteNameByQuality((ItemQualitys)(byte)Quality);
			m_Type = "Equip";
		} else if (type == "Armor") {
			m_Bg.gameObject.SetActive( true );
			m_Frame.gameObject.SetActive( true );
			var data	= ArmorData.GetData(id);
			m_Icon.atlas		= NGUIScene.GetAtlas(UI_Utill.GetItemAtlas(data));
			m_Icon.spriteName	= data.Icon;
			m_Bg.spriteName		= BaseIcon.GetBGSpriteNameByQuality((ItemQualitys)(byte)Quality);
			m_Frame.spriteName	= BaseIcon.GetFrameSpriteNameByQuality((ItemQualitys)(byte)Quality);
			m_Type = "Equip";
		} else if (type == "Accessory") {
			m_Bg.gameObject.SetActive( true );
			m_Frame.gameObject.SetActive( true );
			var data	= AccessoryData.GetData(id);
			m_Icon.atlas		= NGUIScene.GetAtlas(UI_Utill.GetItemAtlas(data));
			m_Icon.spriteName	= data.Icon;
			m_Bg.spriteName		= BaseIcon.GetBGSpriteNameByQuality((ItemQualitys)(byte)Quality);
			m_Frame.spriteName	= BaseIcon.GetFrameSpriteNameByQuality((ItemQualitys)(byte)Quality);
			m_Type = "Equip";
		} else if (type == "Material") {
			m_Bg.gameObject.SetActive( true );
			m_Frame.gameObject.SetActive( true );
			var data	= MaterialData.GetData(id);
			m_Icon.atlas		= NGUIScene.GetAtlas(UI_Utill.GetItemAtlas(data));
			m_Icon.spriteName	= data.Icon;
			m_Bg.spriteName		= BaseIcon.GetBGSpriteNameByQuality(data.Quality);
			m_Frame.spriteName	= BaseIcon.GetFrameSpriteNameByQuality(data.Quality);
			m_Type = "Material";
		} else {
			// An unknown type only logs; the sprites and m_Type stay as they were.
			A2X.LogError("무슨 타입입니까?");
		}
	}

	public void PlayAnimation(Vector3 localDir, bool isGoToItemBag = false)
	{
		var twPos		= gameObject.AddComponent<TweenPosition>();
		twPos.worldSpace	= true;
		twPos.from			= this.m_StartPos;

		// The end point is the current local position offset by localDir, mapped through
		// localToWorldMatrix and shifted by the parent's world position.
		var lastPos = transform.localPosition + localDir;
		twPos.to			= (Vector3)(transform.localToWorldMatrix * lastPos) +
							  transform.parent.position;

		// A negative x picks the left-turn clip. The tween duration is set to that clip's length,
		// so the slide and the spin finish together.
		string actionName	= (localDir.x < 0 ? "DropItem_LTurn" : "DropItem_RTurn");
		twPos.duration		= m_Animation[actionName].length;
		m_Animation.Play(actionName);
		twPos.Play(true);
		twPos.SetOnFinished(delegate {
			Destroy(twPos);
			if (isGoToItemBag == true) {
				try {
					// Tagging the call with this lets Skip and OnDestroy cancel the pending flight
					// through removeDelayCallByTag.
					DelayedCall.delayCall( 1, GoToItemBag, this );
				} catch( System.Exception ex ) {
					A2X.LogError( ex.ToString() );
				}
			}
		});
	}

	public void GoToItemBag()
	{
		// The flight starts from wherever the toss left the icon, not from the original drop
		// point.
		m_StartPos = transform.position;

		m_twPos.from	= m_StartPos;
		m_twPos.to		= m_DestPos;
		m_twPos.worldSpace = true;
		m_twPos.Play (true);

		m_twScale.Play(true);

		m_twPos.SetOnFinished( delegate() {
			OnIncEvent();
			Destroy(gameObject);
		} );
	}


	/// <summary>
	/// With an open-field bag selected, both bag displays are refreshed. Otherwise m_Count is added
	/// to the dungeon panel under Equipment for "Equip" and under Item for anything else, including
	/// an unset type.
	/// </summary>
	void	OnIncEvent()
	{
		BattleGainItemUI.ItemTypes itemType;
		if (m_Type == "Equip") {
			itemType = BattleGainItemUI.ItemTypes.Equipment;
		} else {
			itemType = BattleGainItemUI.ItemTypes.Item;
		}

		if (PopOpenFieldCharge.selectBag != null) {
			if (BattlePanel.Instance != null) {
				BattlePanel.Instance.UpdateOpenFieldBag();
			}

			if (DungeonPanel.Instance != null) {
				DungeonPanel.Instance.UpdateOpenFieldBag();
			}
		} else {
			if (DungeonPanel.Instance) {
				DungeonPanel.Instance.DropItemAdd(itemType, m_Count);
			}
		}
	}

	public void Skip()
	{
		DelayedCall.removeDelayCallByTag(this);
		OnIncEvent();
		Destroy(gameObject);
	}

	public static void RemoveDropItemIcons()
	{
		// Each icon found is skipped, which cancels its pending flight, credits its count
		// immediately and destroys it.
		DropItemIcon[] icons = FindObjectsOfType<DropItemIcon>();
		foreach (var icon in icons) {
			icon.Skip();
		}
	}
}
