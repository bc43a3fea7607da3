/*
 * Appearance page of character creation. S_ItemList loads the style catalog from the
 * CreateItemDataNew text asset once, then filters it by category and gender. CreateItemList shows
 * the filtered entries. Create3Page switches the category through toggles and applies a clicked
 * item, or a random preset, to CreateScene.CreateActor. Hair and face ids carry a gender suffix
 * that is stripped before they are applied, while colour ids are used unchanged. The catalog is
 * cleared when the page is destroyed, so the next use loads the asset again.
 */
using UnityEngine;
using System.Collections.Generic;

public class S_Item
{
	public string id;
}

public class S_ItemList
{
	/// <summary>
	/// Shared catalog; GetItems loads the asset only while this list is empty.
	/// </summary>
	public static List<S_Item> createItemList = new List<S_Item>();
	
	
	public static List<S_Item> GetItems(string type, string gender)
	{
		if(createItemList.Count == 0)
		{
			TextAsset asset = Resources.Load("CreateItemDataNew") as TextAsset;
			
			if(asset == null)
			{
				A2X.LogError ("Load Failed!!! = not found CreateItemData");
				// A missing asset logs an error and returns null, not an empty list.
				return null;
			}
			
			fastJSON.JsonData js = fastJSON.JSON.Parse (asset.text);
			js.FillObject<S_ItemList>();
		}
		
		// Any gender other than "man" (case-insensitive) selects the woman suffix.
		string sGend = "_w";
		if(gender.ToLower() == "man")
			sGend = "_m";
		
		List<S_Item> list = new List<S_Item>();
		for(int i = 0; i < createItemList.Count; i++)
		{
			S_Item item = createItemList[i];
			string id = item.id.ToLower ();
			
			// Matching is by substring on the lowercased id, e.g. for a man "Hair01_m" becomes
			// "hair01_m" and passes the hair filter; colour categories ignore gender.
			if(type == "hair" || type == "face"){
				if(id.Contains( type ) && id.Contains ( sGend ) )
					list.Add (item);
			}else{
				if(id.Contains(type))
					list.Add (item);
			}
		}
		
		return list;
	}
	
	public static void Clear()
	{
		createItemList.Clear();
	}
}

public class Create3Page : CreatePageBase {
    public CreateItemList m_itmList;
	public ModelFrame3D m_modelFrame;

	public UIToggle[] m_toggles;
    // Use this for initialization
	void Start () {
	
	}

	void OnDestroy()
	{
		// Makes the player hero visible again when creation ends, and empties the catalog so it
		// reloads next time.
		if( PlayerHeros.Player != null )
		{
			PlayerHeros.Player.SetActive(true);
		}

		S_ItemList.Clear();

		BackKeyManager.Unsubscribe( BackKeyManager.BackKeyAction.ClosePopup, OnClickPrev );
	}

	#region Back key delegate functions
	void OnEnable()
	{
		BackKeyManager.Subscribe( BackKeyManager.BackKeyAction.ClosePopup, OnClickPrev );
	}
	
	void OnDisable()
	{
		BackKeyManager.Unsubscribe( BackKeyManager.BackKeyAction.ClosePopup, OnClickPrev );
	}
	#endregion
	
	public override void RestoreData() {
		m_modelFrame.Restore();
	}

	public override void OnClickNext()
	{
		PopCreateComplete.Pop();
	}

	public override void OnClickPrev()
	{
		base.OnClickPrev ();
		m_modelFrame.Restore();
	}

	public override void SetData(string type) {
		// Selects the first tab so the shown tab matches the hair list loaded below.
		if( m_toggles[0].value == false )
			m_toggles[0].value = true;

		m_itmList.SetData("hair", CreateScene.CreateActor.Feature.Gender);

		m_modelFrame.setActor( CreateScene.CreateActor, true, false );
	}

	public void OnClickToggleHair()
	{
		A2X.Log("OnClickToggleHair");
		if( UIToggle.current.value == true )
			m_itmList.SetData("hair", CreateScene.CreateActor.Feature.Gender);
	}

	public void OnClickToggleHairColor()
	{
		A2X.Log("OnClickToggleHairColor");
		if( UIToggle.current.value == true )
			m_itmList.SetData("haircolor", CreateScene.CreateActor.Feature.Gender);
	}
	
	public void OnClickToggleFace()
	{
        A2X.Log("OnClickToggleFace");
        if (UIToggle.current.value == true)
			m_itmList.SetData("face", CreateScene.CreateActor.Feature.Gender);
	}
	
	public void OnClickToggleFaceColor()
	{
        A2X.Log("OnClickToggleFaceColor");
        if (UIToggle.current.value == true)
			m_itmList.SetData("bodycolor", CreateScene.CreateActor.Feature.Gender);
	}

	public void OnClickVoice()
	{
	}

	public void OnClickPreset()
	{
		List<S_Item> items = null;
		
		items = S_ItemList.GetItems("hair", CreateScene.CreateActor.Feature.Gender );
		int idx = Utils.RandomRange(0, items.Count - 1 );
		// Hair and face ids are stripped of the gender suffix before use, e.g. "hair01_m" becomes
		// "hair01" for a man; colour ids are passed unchanged.
		string hair = RemoveGenderPostfix( items[idx].id );
		CreateScene.CreateActor.ChangeHairStyle(hair);
		
		items = S_ItemList.GetItems("face", CreateScene.CreateActor.Feature.Gender );
		idx = Utils.RandomRange(0, items.Count - 1 );
		string face = RemoveGenderPostfix(items[idx].id);
		CreateScene.CreateActor.ChangeFace(face);
		
		items = S_ItemList.GetItems("haircolor", CreateScene.CreateActor.Feature.Gender );
		idx = Utils.RandomRange(0, items.Count - 1 );
		CreateScene.CreateActor.ChangeHairColor(items[idx].id);
		
		items = S_ItemList.GetItems("bodycolor", CreateScene.CreateActor.Feature.Gender );
		idx = Utils.RandomRange(0, items.Count - 1 );
		CreateScene.CreateActor.ChangeBodyColor(items[idx].id);

		// After the random preset is applied, the last tab is selected.
		m_toggles[ m_toggles.Length - 1 ].value = true;
	}

	/// <summary>
	/// Replace removes every occurrence of the suffix, not only one at the end of the id.
	/// </summary>
	public string RemoveGenderPostfix(string value){
		if( CreateScene.CreateActor.Feature.Gender == "Man" ){
			value = value.Replace("_m", string.Empty);
		}else{
			value = value.Replace("_w", string.Empty);
		}
		return value;
	}

	public void OnClickItem()
	{
		A2X.Log ("OnClickItem");
		StyleIcon skillIcon = UIButton.current.gameObject.GetComponent<StyleIcon>();
		string id = skillIcon.m_id;

		// m_type is the category last passed to m_itmList.SetData; only hair and face ids carry a
		// gender suffix.
		if( m_itmList.m_type.ToLower() == "hair" || m_itmList.m_type.ToLower() == "face" ){
			id = RemoveGenderPostfix(id);
		}

		if( m_itmList.m_type.ToLower() == "hair" )
		{
			CreateScene.CreateActor.ChangeHairStyle(id);
		}
		else if( m_itmList.m_type.ToLower() == "haircolor" )
		{
			CreateScene.CreateActor.ChangeHairColor(id);
		}
		else if( m_itmList.m_type.ToLower() == "face" )
		{
			CreateScene.CreateActor.ChangeFace(id);
		}
		else if( m_itmList.m_type.ToLower() == "bodycolor" )
		{
			CreateScene.CreateActor.ChangeBodyColor(id);
		}
	}
}
