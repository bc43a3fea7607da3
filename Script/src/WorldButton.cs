/*
 * Map button for a field. Each SetData overload attaches either an open-field tag or a party-boss
 * tag under m_UIDummy, and dims the texture to 0.2 grey for a closed field. A click is forwarded
 * to On_Click with this button.
 */
using Dalsanex.Net.Constants;
using UnityEngine;

public class WorldButton : MonoBehaviour
{
	public static WorldButton currentSelected;

	[SerializeField]
	string m_FieldId;
	public string FieldId { get { return m_FieldId; } }

	public UITexture m_Texture;
	public Transform m_UIDummy;
	public UITexture m_Grow;

	OpneFieldTag m_OpneFieldTag;

	public System.Action<WorldButton> On_Click;

	void Start ()
	{
		var btn = GetComponent<UIAlphaTextureButton> ();
		btn.CacheDefaultColor ();
		btn.tweenTarget = null;
	}

	public virtual void SetData (RecvFreeFieldinfo info)
	{
		// The open-field tag is created on the first call and reused on later ones.
		if (m_OpneFieldTag == null) {
			m_OpneFieldTag = OpneFieldTag.Create (info, m_UIDummy);
		} else {
			m_OpneFieldTag.SetData (info);
		}

		// This overload never resets the colour to white, so once dimmed the texture stays dim
		// even if a later info reports the field open.
		if (!info.is_open)
			m_Texture.color = new Color (0.2f, 0.2f, 0.2f);
	}

	public void SetData (RecvPartyFieldInfo info)
	{
		// Creates a new tag on every call. The boss is looked up in the map of the field's first
		// step.
		var tag = PartyMapBossTag.Create (m_UIDummy);

		var field = PartyFieldData.GetData (info.party_field_id);
		var mapId = field.Steps [0].MapId;
		var map = MapData.GetData (mapId);
		var bossId = map.FindBossId (MonsterTypes.Boss);
		tag.SetData (bossId, field.Name, info.is_open);

		if (info.is_open)
			m_Texture.color = Color.white;
		else
			m_Texture.color = new Color (0.2f, 0.2f, 0.2f);
	}

	public void ShowGrow (bool grow)
	{
		if (m_Grow != null)
			m_Grow.gameObject.SetActive (grow);
	}

	public void OnBtnClick ()
	{
		if (On_Click != null)
			On_Click (this);
	}
}
