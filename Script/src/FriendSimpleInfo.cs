/*
 * Fills one pooled friend-list row from a FriendCharInfo, or turns the row into a "more" button
 * when no friend is given. SetData picks the mode: with a friend it shows the info root, icon,
 * level, name, job and presence text, and one follow-state sprite; with null it hides the info and
 * shows the more button. The click handlers open the friend's profile, switch chat to whispering
 * the friend, or ask the parent PopFriends for more followers. SetData always ends by refreshing
 * red dots for this row.
 */
using UnityEngine;

public class FriendSimpleInfo : UIPoolParent {
	public GameObject m_infoRoot = null;
	public UIButton m_btnMoreList = null;

	public UISprite[] m_FollowSprite;

	public CharIcon		m_charIcon;

	public UILabel				m_NickNameLabel;
	public UILabel				m_InfoLabel;

	enum FollowState
	{
		NoFollow = 0,
		Follow,
		Follower,
		FollowingEachOther,
		Search
	}

	protected FriendCharInfo m_FriendInfo = null;
	public	FriendCharInfo GetFriendInfo { get { return m_FriendInfo; } }

	UIWidget m_MyWidget;
	/// <summary>
	/// Reads the UIWidget cached in Awake, so it is only valid after Awake has run.
	/// </summary>
	public override int m_Height { get { return m_MyWidget.height; } }

	void Awake()
	{
		m_MyWidget = GetComponent<UIWidget>();
	}

	void FollowSpriteDeactive()
	{
		for ( int i = 0; i < m_FollowSprite.Length; i++ ) {
			m_FollowSprite [ i ].gameObject.SetActive ( false );
		}
	}

	/// <summary>
	/// isAllRecv only matters when info is null, where it disables the more button instead of
	/// enabling it.
	/// </summary>
	public virtual void	SetData( FriendCharInfo info, FriendListType listType, bool isAllRecv = false ) {
		m_FriendInfo = info;
		
		if ( m_FriendInfo != null ) {

			if ( m_infoRoot ) {
				m_infoRoot.SetActive ( true );
			}

			if ( m_btnMoreList ) {
				m_btnMoreList.gameObject.SetActive ( false );
			}

			m_charIcon.SetActor ( info.Actor );
			m_charIcon.m_LevelLabel.text = info.account.level.ToString ();
			m_NickNameLabel.text = info.Actor.Status.NAME;
			SetInfoLabel ( info );
			SetFollowImage ( info );
		}
		else {
			if ( m_infoRoot ) {
				m_infoRoot.SetActive ( false );
			}
			
			if ( m_btnMoreList ) {
				m_btnMoreList.gameObject.SetActive ( true );
				if ( isAllRecv ) {
					UI_Utill.ButtonEnable ( m_btnMoreList, false );
				}
				else {
					UI_Utill.ButtonEnable ( m_btnMoreList, true );
				}
			}
		}

		RedDotMgr.UpdateRedDot ( this );
	}

	protected virtual void SetInfoLabel( FriendCharInfo info ) {
		m_InfoLabel.text = UI_Utill.translateJob ( info.Actor.Status.JOB );

		m_InfoLabel.text += "\n";

		if ( info.account.is_online ) {
			m_InfoLabel.text += LM.Tr ( "KEY_Connected" );
			m_InfoLabel.color = Color.yellow;
		} else {

			// last_login is treated as seconds since logout, and one full day or more shows only a
			// day count.
			float elapsedLogoutTime = info.last_login;

			int day = (int)(elapsedLogoutTime / 86400f);
			
			if ( day > 0 ) {
				m_InfoLabel.text += LM.Tr ( "KEY_LastConnect_Day", day );
			} else {
				
				// Example: 5400 seconds gives day 0, hour 1 and min 30, so hours and minutes are
				// shown; below 3600 seconds only minutes are shown.
				int hour = (int)(elapsedLogoutTime / 3600);
				int min = (int)(elapsedLogoutTime / 60 % 60);

				if ( hour > 0 ) {
					m_InfoLabel.text += LM.Tr ( "KEY_LastConnect_HourMinute", hour, min );
				} else {
					m_InfoLabel.text += LM.Tr ( "KEY_LastConnect_Minute", min );
				}
			}

			m_InfoLabel.color = Color.white;
		}
	}

	protected virtual void SetFollowImage( FriendCharInfo info ) {
		bool isFollow = FriendManager.isFollow ( ( CHero ) info.Actor );
		bool isFollower = FriendManager.isFollower ( ( CHero ) info.Actor );

		// All sprites are cleared first so that only one stays active; indexing by FollowState
		// needs at least four sprites.
		FollowSpriteDeactive ();

		// The shown state comes from the friend record's flags, and mutual follow wins over either
		// single flag.
		if ( m_FriendInfo.friend.is_follow && m_FriendInfo.friend.is_follower ) {
			m_FollowSprite [ ( int ) FollowState.FollowingEachOther ].gameObject.SetActive ( true );
		}
		else if ( m_FriendInfo.friend.is_follow ) {
			m_FollowSprite [ ( int ) FollowState.Follow ].gameObject.SetActive ( true );
		}
		else if ( m_FriendInfo.friend.is_follower ) {
			m_FollowSprite [ ( int ) FollowState.Follower ].gameObject.SetActive ( true );
		}
		else {
			m_FollowSprite [ ( int ) FollowState.NoFollow ].gameObject.SetActive ( true );
		}
	}
		
	public	void OnClick() {
		// The info root is only active after SetData got a friend, so the more-button row does
		// nothing here.
		if ( m_infoRoot.activeSelf ) {
			A2X_UI_Base uiBase = UI_Utill.GetComponentToParent< A2X_UI_Base > ( gameObject );
			PopOtherInfo.Pop ( m_FriendInfo.Actor.Status.USN, false, uiBase );
		}
	}

	public void OnClickWhisper() {
		if ( ChatDialog._instance == null ) {
			return;
		}

		ChatDialog._instance.ChangeWisperMode ( m_FriendInfo.Actor.Status.NAME );

		// Any PopFriends in the scene is closed after chat switches to whispering this friend.
		PopFriends managed = FindObjectOfType<PopFriends> ();
		if ( managed ) {
			managed.OnClosePopup ();
		}
	}

	public	void	OnClickMoreList () {
		var popFriends = UI_Utill.GetComponentToParent< PopFriends > ( gameObject );
		popFriends.GetFollowers ( false );
	}
}
