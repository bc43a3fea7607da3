/*
 * Second creation page, showing the sample actor's class and gender. SetData ignores its argument
 * and reads everything from CreateScene.CreateActor: the voice actor label, 3D model, class name,
 * description and class icon. It then calls SetJobTexture to swap the illustration and
 * backgrounds. The class arrows and gender toggles change the actor, rebuild it with
 * CreateSampleActor and then refresh through SetData. The back key is bound to OnClickPrev only
 * while the page is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class Create2Page : CreatePageBase {
	public UITexture m_txtrBG;
	public UITexture m_attrBG;
	public GameObject m_jobIllust;

	public UISprite m_sprClass;

	public UILabel 	m_lblClass;
	public UILabel 	m_lblDesc;
	public UILabel 	m_lblVoiceActor;

	public ModelFrame3D m_modelFrame3D;

	List<string> clss = new List<string>();

	/// <summary>
	/// Sets the toggles' start states from the actor's current gender so the correct toggle opens
	/// selected; does nothing when no actor exists yet.
	/// </summary>
	private void Awake() {
		if( CreateScene.CreateActor == null )
			return;

		if( CreateScene.CreateActor.Feature.Gender == "Man" ){
			m_toggleMale.startsActive = true;
			m_toggleFemale.startsActive = false;

			m_toggleMale.value = true;
		}else{
			m_toggleMale.startsActive = false;
			m_toggleFemale.startsActive = true;

			m_toggleFemale.value = true;
		}
	}

	void OnEnable()
	{
		BackKeyManager.Subscribe( BackKeyManager.BackKeyAction.ClosePopup, OnClickPrev );
	}
	
	void OnDisable()
	{
		BackKeyManager.Unsubscribe( BackKeyManager.BackKeyAction.ClosePopup, OnClickPrev );
	}	

	public override void SetData(string type) {
		// Class and gender always come from the current actor; the type parameter is not used.
		CreateCharData.HeroInfo hInfo = CreateCharData.GetClassData( CreateScene.CreateActor.Status.CLASS, CreateScene.CreateActor.Feature.Gender );
		HeroInfo data = GameData_EX<HeroData, HeroInfo>.GetData ( hInfo.Id );

		if( CreateScene.CreateActor.Feature.Gender == "Man" ){
			// An empty voice actor name leaves the label blank; otherwise the label is the name
			// with a "cv." prefix.
			if( data.ActorNameMan.IsNullOrEmpty() )
				m_lblVoiceActor.text = string.Empty;
			else
				m_lblVoiceActor.text = "cv." + data.ActorNameMan;

			// If setting the value fires OnClickToggleMale, that handler does nothing because the
			// gender already matches.
			m_toggleMale.value = true;
		}else{
			if( data.ActorNameWoman.IsNullOrEmpty() )
				m_lblVoiceActor.text = string.Empty;
			else
				m_lblVoiceActor.text = "cv." + data.ActorNameWoman;

			m_toggleFemale.value = true;
		}

		m_modelFrame3D.setActor( CreateScene.CreateActor );
		m_lblClass.text = UI_Utill.translateClass( CreateScene.CreateActor.Status.CLASS );
		m_lblDesc.text = hInfo.Desc;

		string sClass = CreateScene.CreateActor.Status.CLASS;
		string sTextureName = string.Empty;

		if( sClass == "Paladin" ){
			sTextureName = "icon_create_paladin";
		}
		else if( sClass == "Magician" ){
			sTextureName = "icon_create_magician";
		}
		else if( sClass == "BlackKnight" ){
			sTextureName = "icon_create_blackknight";
		}
		else if( sClass == "Gunner" ){
			sTextureName = "icon_create_gunner";
		}
		else{
			// An unrecognised class is logged and leaves the sprite name empty.
			A2X.LogError("SetJobTexture " + sClass);
		}

		m_sprClass.spriteName = sTextureName;

		SetJobTexture();

	}

	public void SetJobTexture() {
		UIWidget old = m_jobIllust.GetComponent<UIWidget>();
		
		// JobImageSwap returns a replacement object; the old one is destroyed and the field is
		// repointed so the next call swaps the new one.
		GameObject o = UI_Utill.JobImageSwap(old, CreateScene.CreateActor, "create"); 
		GameObject.Destroy( m_jobIllust.gameObject );
		
		m_jobIllust = o;

		string sClass = CreateScene.CreateActor.Status.CLASS;
		string sBGTextureName = string.Empty;
		string sAttrTextureName = string.Empty;
		
		if( sClass == "BlackKnight" ){
			sBGTextureName = "bg_pattern_blackknight";
			sAttrTextureName = "bg_create_blackknight";
		}
		else if( sClass == "Paladin" ){
			sBGTextureName = "bg_pattern_paladin";
			sAttrTextureName = "bg_create_paladin";
		}
		else if( sClass == "Magician" ){
			sBGTextureName = "bg_pattern_magician";
			sAttrTextureName = "bg_create_magician";
		}
		else if( sClass == "Gunner" ){
			sBGTextureName = "bg_pattern_gunner";
			sAttrTextureName = "bg_create_gunner";
		}
		else{
			A2X.LogError("SetJobTexture " + sClass);
		}


		m_txtrBG.mainTexture = ResourceDB.GetResource<Texture>(sBGTextureName, "textures");

		m_attrBG.mainTexture = ResourceDB.GetResource<Texture>(sAttrTextureName, "textures");
	}


	public override void RestoreData() {
		m_modelFrame3D.Restore();
	}

	public void OnClickClassLeft()
	{
		// Filled on first use in a fixed order: Paladin, Gunner, BlackKnight, Magician.
		if( clss.Count == 0 ){
			clss.Add( "Paladin" );
			clss.Add( "Gunner" );
			clss.Add( "BlackKnight" );
			clss.Add( "Magician" );
		}

		int idx = clss.IndexOf( CreateScene.CreateActor.Status.CLASS );

		idx--;
		// Wraps around, e.g. Paladin (0) minus one gives -1, which becomes 3 (Magician); a class
		// missing from the list gives -2 and also wraps to 3.
		if( idx < 0 ) idx = clss.Count - 1; 

		// SetData reads the class from CreateScene.CreateActor, so the sample actor is rebuilt
		// before the refresh.
		CreateScene.CreateSampleActor(clss[idx], CreateScene.CreateActor.Feature.Gender);
		SetData(clss[idx]);
	}

	public void OnClickClassRight()
	{
		if( clss.Count == 0 ){
			clss.Add( "Paladin" );
			clss.Add( "Gunner" );
			clss.Add( "BlackKnight" );
			clss.Add( "Magician" );
		}
		
		int idx = clss.IndexOf( CreateScene.CreateActor.Status.CLASS );

		idx++;
		// Wraps from Magician (3) back to 0 (Paladin); a class missing from the list gives -1 + 1
		// = 0.
		if( idx >= clss.Count ) idx = 0; 

		CreateScene.CreateSampleActor(clss[idx], CreateScene.CreateActor.Feature.Gender);
		SetData(clss[idx]);
	}

	public UIToggle m_toggleMale;
	public UIToggle m_toggleFemale;
	
	public void OnClickToggleMale()
	{
		if( CreateScene.CreateActor == null ) return;

		// Acts only when the toggle turns on and the gender actually changes, so switching off or
		// reselecting the same gender rebuilds nothing.
		if( m_toggleMale.value == true && CreateScene.CreateActor.Feature.Gender != "Man" )
		{
			// Gender is written to the current actor first so CreateSampleActor and SetData both
			// see the new value.
			CreateScene.CreateActor.Feature.Gender = "Man";
			CreateScene.CreateSampleActor(CreateScene.CreateActor.Status.CLASS, CreateScene.CreateActor.Feature.Gender);
			SetData( CreateScene.CreateActor.Status.CLASS );
		}
	}
	
	public void OnClickToggleFemale()
	{
		if( CreateScene.CreateActor == null ) return;

		if( m_toggleFemale.value == true && CreateScene.CreateActor.Feature.Gender != "Woman" )
		{
			CreateScene.CreateActor.Feature.Gender = "Woman";
			CreateScene.CreateSampleActor(CreateScene.CreateActor.Status.CLASS, CreateScene.CreateActor.Feature.Gender);
			SetData( CreateScene.CreateActor.Status.CLASS );
		}
	}

	public void OnClickVoice()
	{
		if( CreateScene.CreateActor == null ) return;

		CreateScene.CreateActor.PlayVoice("VoiceButton");
	}
}
