/*
 * Shows an ally's info popup. Pop asks the web server for the ally's book data, builds a CStats
 * from its "stats" object when that object is present, then creates the popup and fills it through
 * SetData. SetData fills the summary, the status and the textures, and spawns a 3D ally with a
 * random weapon under a temporary root. OnDestroy destroys both and shows the ally list again,
 * which Start had hidden. The illustration and the 3D frame are toggled so that only one of them
 * is active at a time.
 */
using fastJSON;
using UnityEngine;

public class PopAllyInfo : A2X_PopupBase
{
	/// <summary>
	/// Set to the newest popup created by Pop; nothing here clears it.
	/// </summary>
	static public PopAllyInfo m_Instance = null;

	public ModelFrame3D		m_3dFrame;
	public UITexture		m_txtrIllust;
	public UITexture        m_txtrBG;
	public DetailInfo_StatusInfo 	m_statusInfo;

	public ActorSimpleInfo  m_SimpleInfo;

	GameObject      m_tempCharRoot;
	CAlly 			m_ally;

	public static void Pop(AllyCharacterInfo allyInfo, MonoBehaviour goUnder = null)
	{
		ClientNet.webServer.REQ_BookAlly(allyInfo.Id, (int rcode, JsonData jsonData)=>
		{
			var statJd = jsonData.GetObject("stats");

			// An empty CStats is still passed on when the response has no "stats" object.
			var stats = new CStats();
			if(statJd != null)
			{
				PlayerHeros.UpdateCharStat(stats, statJd);
			}

		    var pop = AddUI<PopAllyInfo>("Prefabs/In_Asset/NGUI/PartyManager/PopAllyInfo");
			m_Instance = pop;
			m_Instance.SetData(allyInfo, stats, null);

			if(goUnder != null)
			{
				UI_Utill.SetPanelDepthUp(goUnder.gameObject, pop.gameObject);
			}
		});
	}

	void Awake()
	{
	}

	void Start()
	{
		PlayerAllyCharacterList.HideAll(true);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		GameObject.Destroy(m_ally.gameObject);
		GameObject.Destroy(m_tempCharRoot);

		PlayerAllyCharacterList.HideAll(false);
	}

	public void SetData(AllyCharacterInfo allyInfo, CStats stats, CStats itemStats)
	{
		// The root is created once and reused if SetData runs again on the same popup.
		if(m_tempCharRoot == null)
		{
			m_tempCharRoot = new GameObject("tempFriendsRoot");
		}

		m_SimpleInfo.SetActorInfo(allyInfo);

		// 상태값.
		m_statusInfo.SetAllyData(allyInfo, stats, itemStats);

		// 텍스쳐.
		UI_Utill.SetElementalTexture(m_txtrBG, allyInfo.ElementId, "bg");
		UI_Utill.SetJobTexture(m_txtrIllust, allyInfo, "illust");

		// 캐릭터.
		m_ally = ActorManager.CreateAllyCharacter(allyInfo.Id);
		m_ally.transform.parent = m_tempCharRoot.transform;

		// The weapon is picked at random for the ally's grade and job, so the 3D model can look
		// different each time the popup opens.
		WeaponInfo rweapon = WeaponData.GetRandom(allyInfo.Grade, allyInfo.JobId);
		m_ally.ChangeWeapon(rweapon);

		m_3dFrame.setActor(m_ally);

		SetShowIllust(true);
	}

	public void OnClick2D_3D()
	{
		// The toggle reads the illustration's active state, because SetShowIllust always keeps the
		// two views opposite.
		SetShowIllust(!m_txtrIllust.gameObject.activeSelf);
	}

	public void OnClickSound()
	{
		if(m_ally != null)
		{
			m_ally.PlayVoice("VoiceButton");
		}
	}

	public void OnClickScript()
	{
		PopStory.Pop(this, m_ally);
	}

	public void SetShowIllust(bool set)
	{
		if(set == false)
		{
			m_txtrIllust.gameObject.SetActive(false);
			m_3dFrame.gameObject.SetActive(true);
		}
		else
		{
			m_txtrIllust.gameObject.SetActive(true);
			m_3dFrame.gameObject.SetActive(false);
		}
	}
}
