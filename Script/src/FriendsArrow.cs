/*
 * Points an arrow at another player, found by USN, and follows the player's body. While that
 * player's InstanceFieldID is 0 or more, the arrow follows that field portal's head dummy instead,
 * and it returns to the body once the ID goes negative. The name appears on the left or right
 * depending on the arrow's screen side, and clicking auto-moves toward the player.
 */
using UnityEngine;

public class FriendsArrow : FieldFollowArrow<FriendsArrow>
{
	public GameObject m_LeftNameObject;
	public UILabel m_LeftNameLabel;

	public GameObject m_RightNameObject;
	public UILabel m_RightNameLabel;


	private OtherPlayer followFriend;

	private RandomTile.FieldPortalData portalData;

	/// <summary>
	/// No arrow is made if follow is null or no OtherPlayer matches its USN.
	/// </summary>
	public static void Create(COtherHero follow)
	{
		if(follow == null)
			return;

		if(HasParent<int, FriendsArrow>.m_Parent == null)
		{
			HasParent<int, FriendsArrow>.CreateParent("FriendsArrowParent", 41);
		}

		OtherPlayer op = OtherPlayerManager.instance.FindOtherPlayer(follow.Status.USN);
		if(op == null)
		{
			A2X.LogError("can't find friend! " + follow.Status.NAME);
			return;
		}

		FriendsArrow arrow = HasParent<int, FriendsArrow>.CreateChild("Prefabs/In_Asset/UI/Dungeon/FriendArrow", follow.BattleObjectId);
		arrow.SetData(op);
	}

	void SetData(OtherPlayer follow)
	{
		followFriend = follow;

		m_LeftNameLabel.text = follow.Actor.Status.NAME;
		m_RightNameLabel.text = follow.Actor.Status.NAME;

		SetFollow(follow.Actor.GetDummy("body").gameObject);
	}

	protected override void Update ()
	{
		if(followFriend != null)
		{
			// The portal lookup is retried each frame until it finds the data, because portalData
			// stays null on a miss.
			if(followFriend.InstanceFieldID >= 0 && portalData == null)
			{
				portalData = RandomTile.ms_Instance.GetPortalData(followFriend.InstanceFieldID);
				if(portalData != null)
				{
					GameObject portalGO = portalData.PortalObject.transform.Find("head_dummy").gameObject;
					if(portalData != null)
					{
						SetFollow(portalGO.gameObject);
					}
				}
			}
			else if(portalData != null && followFriend.InstanceFieldID < 0)
			{
				portalData = null;
				SetFollow(followFriend.Actor.GetDummy("body").gameObject);
			}
		}

		base.Update();
	}

	/// <summary>
	/// Replaces the base vertical label flip with a left/right choice: a target on the left half
	/// shows the right-hand label.
	/// </summary>
	protected override void UpdateLabelPos(Vector3 screenPos)
	{
		if(screenPos.x < 0.5f)
		{
			m_LeftNameObject.SetActive(false);
			m_RightNameObject.SetActive(true);
		}
		else
		{
			m_LeftNameObject.SetActive(true);
			m_RightNameObject.SetActive(false);
		}
	}

	public void OnClickGoThere()
	{
		MonoSingleton<AutoMoveManager>.instance.MoveToActor(followFriend.Actor);
	}
}
