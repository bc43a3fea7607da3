/*
 * Hero-creation scene. InitScene loads three page prefabs and shows only the first; PrevPage and
 * NextPage switch pages by index and reset the newly shown page with SetData. CreateSampleActor
 * builds a preview hero from a creation preset under a shared root object. It keeps the hero and
 * the 3D frame hidden until the asynchronous model build finishes, then shows, spawns and animates
 * the hero. OnDestroy resets the static state, unloads the preset data and restores the ally
 * character list that Awake hid.
 */
using UnityEngine;
using System;

public class CreateScene : Scene {
    public static int UserCharEnterRCode;
    public static bool IsFirstCreate;
    public static CHero CreateActor;

    private Create1Page m_1Page;
    private Create2Page m_2Page;
    private Create3Page m_3Page;
    private CreatePageBase[] m_pages = new CreatePageBase[3];
    private int m_nCurPage;
    
    private static GameObject m_gCharRoot;

    public static CreateScene instance = null;

    void Awake() {
        // CreateSampleActor reaches the second page through this instance, so it may only run
        // after Awake and InitScene.
        instance = this;
        PlayerAllyCharacterList.instance.gameObject.SetActive( false );
    }

    public override void SceneStart( Action onInitEnd ) {
        Initialize( onInitEnd );
    }

    protected override void InitScene( Action onInitEnd ) {
        var page = NGUIScene.AddChild( "Prefabs/In_Asset/NGUI/CreateHero/Create1Page", true );
        m_1Page = page.GetComponent<Create1Page>();
        page = NGUIScene.AddChild( "Prefabs/In_Asset/NGUI/CreateHero/Create2Page", true );
        m_2Page = page.GetComponent<Create2Page>();
        page = NGUIScene.AddChild( "Prefabs/In_Asset/NGUI/CreateHero/Create3Page", true );
        m_3Page = page.GetComponent<Create3Page>();

        // Only the first page starts visible, matching m_nCurPage's starting value of 0.
        m_2Page.gameObject.SetActive( false );
        m_3Page.gameObject.SetActive( false );

        m_pages[0] = m_1Page;
        m_pages[1] = m_2Page;
        m_pages[2] = m_3Page;
        if ( onInitEnd != null )
            onInitEnd();
    }

    public static void CreateSampleActor( string type, string gender )
    {
        if ( m_gCharRoot == null ) {
            m_gCharRoot = new GameObject();
        }
        m_gCharRoot.name = "createCharRoot";

        // Only one preview exists at a time; the previous one is destroyed before the new one is
        // built.
        if (CreateActor != null)
            GameObject.Destroy( CreateActor.gameObject );

        // A preset must exist for this class and gender, because the fields of heroInfo are read
        // below.
        CreateCharData.HeroInfo heroInfo = CreateCharData.GetClassData( type, gender );

        CreateActor = ActorManager.CreateHero<COtherHero>( gender );
        CreateActor.gameObject.transform.parent = m_gCharRoot.transform;
        CreateActor.gameObject.transform.localPosition = new Vector3( 3000, 100, 0 );
        CreateActor.Status = new CStatus();
        CreateActor.Status.IFF = IFFType.Ally;
        CreateActor.Status.ID = "Others";
        CreateActor.Status.USN = "1231123112311231";
        CreateActor.name = CreateActor.Status.NAME = "A2X";
        CreateActor.Status.LV = 1;
        CreateActor.Feature.IsHelmet = false;
        CreateActor.Status.CLASS = heroInfo.Class;
        CreateActor.Status.JOB = heroInfo.Class;
        CreateActor.Status.CHARID = "234223422342";
        CreateActor.Status.HERO_ID = "345334533453";
        CreateActor.Status.GRADE = 1;
        CreateActor.Status.EXP = 0;

        CreateActor.Feature.Gender = gender;
        CreateActor.Feature.FaceType = heroInfo.Face;
        CreateActor.Feature.BodyColorId = heroInfo.FaceColor;
        CreateActor.Feature.HairStyle = heroInfo.Hair;
        CreateActor.Feature.HairColorId = heroInfo.HairColor;
        CreateActor.Feature.WeaponId = heroInfo.CreateWeaponInfo.Id;
                
        // Each armor preset is looked up in the global table filled by Prepare, and then placed in
        // the slot that matches its armor type.
        for ( int i = 0; i < heroInfo.CreateArmorInfo.Count; i++ ) {
            ArmorInfo info = heroInfo.CreateArmorInfo[i];
            ArmorInfo data = GameData_EX<ArmorData, ArmorInfo>.GetData( info.Id );
            EquipSlot slot = CAlly.GetArmorSlot( data.Type );
            CreateActor.Feature.ArmorIds[slot] = data.Id;            
        }

        // The hero and the model frame stay hidden until the callback below has built the model.
        CreateActor.gameObject.SetActive( false );
        instance.m_2Page.m_modelFrame3D.gameObject.SetActive( false );
        // The callback reads the static CreateActor, so it does nothing if another sample was
        // requested before it runs.
        COtherHero builtActor = (COtherHero)CreateActor;
        OtherPlayerManager.MakeCharacterAsync( builtActor, delegate() {
            if ( !object.ReferenceEquals( CreateActor, builtActor ) )
                return;
            ((COtherHero)CreateActor).WeaponLv = 10;
            ((COtherHero)CreateActor).WeaponID = CreateActor.Feature.WeaponId;
            CreateActor.gameObject.SetActive( true );
            instance.m_2Page.m_modelFrame3D.gameObject.SetActive( true );
            CreateActor.StartSpawn( Vector3.zero );
            CreateActor.UseHelmet( false, false );
            CreateActor.ModelObject.GetComponent<Animation>().CrossFade( "idle_01", 0.2f, PlayMode.StopAll );
            CreateActor.PlayVoice( "Summon" );
            CreateActor.ActorModel.WeaponEffect( 10, 4 );
        } );
    }

    public void PrevPage()
    {
        // There is no bounds check, so callers must keep m_nCurPage within 0 to 2.
        m_pages[m_nCurPage].gameObject.SetActive( false );
        m_nCurPage--; 
        m_pages[m_nCurPage].gameObject.SetActive( true );
        m_pages[m_nCurPage].SetData( string.Empty );
    }

    public void NextPage()
    {
        m_pages[m_nCurPage].gameObject.SetActive( false );
        m_nCurPage++;
        m_pages[m_nCurPage].gameObject.SetActive( true );
        m_pages[m_nCurPage].SetData( string.Empty );
    }

	void OnEnable () {

    }
	
	void OnDisable () {
        // Audio clips loaded for this scene are released whenever it is disabled.
        AudioLive.UnloadClips();
    }

    void OnDestroy() {
        PlayerAllyCharacterList.instance.gameObject.SetActive( true );
        instance = null;
        m_gCharRoot = null;
        UserCharEnterRCode = 0;
        IsFirstCreate = false;
        if ( CreateActor != null )
        {
            GameObject.Destroy( CreateActor );
        }
        CreateActor = null;
        // Unloading also takes the preset weapons and armor out of the global game-data tables.
        CreateCharData.UnLoad();

        CreatePreLoading.Clear();

        EventManager.dispatchEvent( "CreateScene destroy" );
    }
}
