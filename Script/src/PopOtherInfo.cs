/*
 * Fetches another player's details from the server and shows them in a popup with a hero list, a
 * 2D illustration or 3D model view, a level bar and follow or unfollow buttons. Pop sends the
 * request and creates the popup only on OK, once OtherPlayerInfo.Create has called back.
 * SetData(FriendCharInfo, OtherPlayerInfo) must run before SetData(CAlly), which reads m_pInfo's
 * player USN. The player's own allies are hidden while the popup lives and shown again on destroy.
 */
using UnityEngine;
using fastJSON;

public class PopOtherInfo : A2X_PopupBase
{
	public static PopOtherInfo m_Instance = null;

	public ModelFrame3D m_3dFrame;

	public GameObject m_txtrRoot;
	public UITexture m_txtrBG;

	public ActorSimpleInfo m_SimpleInfo;
	public OtherPlayer_HeroList m_HeroList;

	public UIButton m_btnFollow;
	public UIButton m_btnUnfollow;

	public UILabel m_lblLevel;
	public UIProgressBar m_progressBar;

	/// <summary>
	/// Filled by the first SetData and cleared in OnDestroy.
	/// </summary>
	OtherPlayerInfo m_pInfo = null;

	CAlly m_curActor;
	GameObject m_tempCharRoot;
	GameObject m_LoadedIllust;

	/// <summary>
	/// The usn is removed from the new-user list before the request; a non-OK code shows nothing.
	/// </summary>
	public static void Pop(string usn, bool isParty = false, MonoBehaviour goUnder = null)
	{
        FriendManager.RemoveNewUser(usn);

        ClientNet.webServer.REQ_CharacterInfoDetail(usn, "Detail", isParty, (rcode, data) =>
		{
			if (rcode != (int)Errors.OK) return;

			OtherPlayerInfo pInfo = new OtherPlayerInfo();

			pInfo.Create(data, ( COtherHero hero ) =>
			{
                PopOtherInfo temp = A2X_UI_Base.AddUI<PopOtherInfo>("Prefabs/In_Asset/NGUI/Lobby/PopOtherInfo");

                m_Instance = temp;

                temp.SetData(null, pInfo);


                if (goUnder != null)
                {
                    UI_Utill.SetPanelDepthUp(goUnder.gameObject, temp.gameObject);
                }
                else
                {
                    UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, temp.gameObject);
                }
			});
		});
	}

	void Awake()
	{

	}

	void Start()
	{
		PlayerAllyCharacterList.HideAll(true, false);
	}

	protected override void OnDestroy()
	{
        base.OnDestroy();

		if (m_pInfo != null)
            m_pInfo.Clear();
        
        Destroy(m_tempCharRoot);

		PlayerAllyCharacterList.HideAll(false, false);
	}

	public void SetData(FriendCharInfo friendInfo, OtherPlayerInfo pInfo)
	{
        if (m_tempCharRoot == null)
        {
            // Created once per popup and destroyed in OnDestroy.
            m_tempCharRoot = new GameObject("tempFriendsRoot");
        }

		m_pInfo = pInfo;

		m_HeroList.SetData(m_pInfo);
    }
    public void SetData(CAlly actor)
    {
		// Exactly one of the two buttons is shown, based on whether this player is already
		// followed.
		if (FriendManager.isFollow(m_pInfo.m_Player.Status.USN))
		{
			m_btnFollow.gameObject.SetActive(false);
			m_btnUnfollow.gameObject.SetActive(true);
		}
		else
		{
			m_btnFollow.gameObject.SetActive(true);
			m_btnUnfollow.gameObject.SetActive(false);
		}

		m_curActor = actor;

		m_SimpleInfo.SetActorInfo(actor.Status);

		UI_Utill.SetElementalTexture(m_txtrBG, actor, "bg");

		// The previous illustration is destroyed before a new one loads so only one stays under
		// m_txtrRoot.
		if (m_LoadedIllust != null) Destroy(m_LoadedIllust);
        
        m_LoadedIllust = UI_Utill.GetJobImagePrefab(actor, "other");
        
		if (m_LoadedIllust != null)
		{
			m_LoadedIllust.transform.parent = m_txtrRoot.transform;
			m_LoadedIllust.transform.localPosition = Vector3.zero;
			m_LoadedIllust.transform.localScale = Vector3.one;

			// The illustration is resized to m_txtrRoot's widget so it fills the frame.
			UIWidget backWidget = m_LoadedIllust.GetComponent<UITexture>();
			UIWidget fromWidget = m_txtrRoot.GetComponent<UIWidget>();
			backWidget.width = fromWidget.width;
			backWidget.height = fromWidget.height;
		}


		// The 3D model is built only when missing, then shown in the frame; the view starts on the
		// illustration.
		if (m_curActor.ActorModel == null) ActorManager.MakeAllyModel(m_curActor);

		m_3dFrame.setActor(m_curActor);

		SetShowIllust(true);

		UpdatePrgs();
    }

	/// <summary>
	/// Level and bar fill come from CalcCharacterExp using the actor's total EXP.
	/// </summary>
	public void UpdatePrgs()
	{
		float curPercent = 0.0f;

		int currAll = 0;
		int nextAll = 0;
		int curExp = m_curActor.Status.EXP;
		int level = UI_Utill.CalcCharacterExp(curExp, out curPercent, out currAll, out nextAll);


		m_progressBar.value = curPercent;
		m_lblLevel.text = level.ToString();
	}

	/// <summary>
	/// Toggles between the illustration and the 3D frame, based on which one is active now.
	/// </summary>
	public void OnClick2D_3D()
	{
		SetShowIllust(!m_txtrRoot.gameObject.activeSelf);
	}

	public void SetShowIllust(bool set)
	{
		if (set == false)
		{
			m_txtrRoot.gameObject.SetActive(false);
			m_3dFrame.gameObject.SetActive(true);
		}
		else
		{
			m_txtrRoot.gameObject.SetActive(true);
			m_3dFrame.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// After the server call, the follow list is requested again before the popup closes and any
	/// open PopFriends list updates.
	/// </summary>
	public void OnFollow()
	{
		FriendManager.Follow(m_pInfo.m_Player.Status.USN, () =>
		{
			FriendManager.RequestFollowList(1, false, () =>
			{
				OnClosePopup();

				PopFriends friendsPopup = UI_Utill.GetComponentFromRoot<PopFriends>();
				if (friendsPopup != null) friendsPopup.UpdateList();

                popSmallNotice.Pop(LM.Tr("KEY_ResultAddFriend"), 2.0f);
			});
		});
	}

	public void OnUnfollow()
	{
		FriendManager.Unfollow(m_pInfo.m_Player.Status.USN, () =>
		{
			FriendManager.RequestFollowList(1, false, () =>
			{
				OnClosePopup();

				PopFriends friendsPopup = UI_Utill.GetComponentFromRoot<PopFriends>();
				if (friendsPopup != null) friendsPopup.UpdateList();

                popSmallNotice.Pop(LM.Tr("KEY_UnfollowMsg"), 2.0f);
			});
		});
	}

	public void OnClickSound()
	{
		if (m_curActor != null)
		{
			m_curActor.PlayVoice("VoiceButton");
		}
	}
}
