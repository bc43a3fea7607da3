/*
 * Keeps a registry of the other players in the lobby and on the field, keyed by usn, and owns the
 * parent object their actors are created under. Lobby packets first add placeholder
 * LobbyOtherPlayer entries that hold only position and movement state. GetLobbyUserSequence then
 * fetches character summaries in batches of three, caches their assets and builds the actors one
 * at a time. Field data from the battle server builds actors at once through
 * CreatePlayer_battleServer, but the actors wait in m_SpawnWaitOthers until Initilize places them
 * if the map is not ready yet. Movement packets update Pos1, Pos2, MoveType and last_move_time on
 * each entry and drive the actor; a packet older than the stored time is dropped. The static
 * LobbyUserLoadingInfo.LoadingUserInfoList is shared between the loading coroutines and the delete
 * path, which marks entries "deleted" so a pending load skips them.
 */
using Dalsanex.Net.Constants;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static helpers reach this object through MonoSingleton&lt;OtherPlayerManager&gt;.instance, so
/// the singleton and its group object must exist before CreatePlayer or CreatePlayer_battleServer
/// is called.
/// </summary>
public class OtherPlayerManager : MonoSingleton<OtherPlayerManager>
	, LoadingInterface
{
	/// <summary>
	/// Parent of every actor created here. CreateOtherPlayerParent replaces it, and Unity destroys
	/// any children still attached to the old one along with it.
	/// </summary>
	GameObject m_OtherPlayerGroup            = null;
	/// <summary>
	/// Keyed by usn. An entry can have a null Actor while its character is still loading, so code
	/// that reads Actor checks it first.
	/// </summary>
	Dictionary<string, OtherPlayer> m_OtherPlayers = new Dictionary<string, OtherPlayer>();
	/// <summary>
	/// Field players created before RandomTile has an instance, or during Loading; Initilize spawns
	/// them and empties the list.
	/// </summary>
	readonly List<OtherPlayer> m_SpawnWaitOthers = new List<OtherPlayer>();
	/// <summary>
	/// Set while GetLobbyUserSequence runs, so a second sequence waits for the first instead of
	/// sharing the slider and the static loading list.
	/// </summary>
	bool m_IsLobbyUserLoading = false;

	/// <summary>
	/// Static, so a hide or show choice also applies to actors created later by CreatePlayer and
	/// LoadingOtherPlayer.
	/// </summary>
	static bool isShowOther = true;

	public Dictionary<string, OtherPlayer> OtherPlayers
	{
		get { return m_OtherPlayers; }
	}

	protected override void Awake()
	{
		// The base singleton setup runs before the group is created, so the group is parented to
		// the surviving instance.
		base.Awake();

		CreateOtherPlayerParent();
	}

	void CreateOtherPlayerParent()
	{
		// Destroying the old group also destroys any actors still parented to it;
		// ClearOtherUsers_LobbyToDungeon detaches them first to keep them.
		if (m_OtherPlayerGroup != null)
		{
			Destroy( m_OtherPlayerGroup );
		}
		m_OtherPlayerGroup = new GameObject("OtherPlayerGroup");
		m_OtherPlayerGroup.transform.parent = this.transform;
	}

	/// <summary>
	/// occlusive_tiles_form의 정확한 위치에 떨어지지 않은채로 destroy된 오브젝트는 맵에서 멀어진 상태로 유실될 수 있다.
	/// 오브젝트를 group 시키고 바닥에 떨어뜨려 놓자.
	/// </summary>
	public void OnGroundAll( bool checkCam )
	{
		// Goes through the singleton instance, not this, so it reads the dictionary of whichever
		// object is the registered instance.
		Dictionary<string, OtherPlayer>.Enumerator iter = MonoSingleton<OtherPlayerManager>.instance.OtherPlayers.GetEnumerator();
		while ( iter.MoveNext() )
		{
			OtherPlayer op = iter.Current.Value;
			if ( op.Actor != null )
			{
				// Placeholders without an actor are skipped. checkCam is passed through, and 0.01
				// is the height offset also used by SetGroundYAll.
				CActor.SetGroundY( op.Actor, checkCam, 0.01f );
			}
		}
	}

	/// <summary>
	/// Starts a move from pos1 toward pos2. An unknown usn is ignored, and a packet whose fMoveTime
	/// is below the stored last_move_time is dropped. For example, with a stored time of 12.5 and a
	/// packet time of 12.0 nothing changes, while an equal time is accepted.
	/// </summary>
	public void On_MoveToTarget( string usn, Vector3 pos1, Vector3 pos2, float fMoveTime )
	{
		OtherPlayer otherPlayer = null;
		m_OtherPlayers.TryGetValue( usn, out otherPlayer );

		if ( otherPlayer != null )
		{
			if ( otherPlayer is FieldOtherPlayer
				&& ( otherPlayer as FieldOtherPlayer ).IsBattle
				&& BattleManager.IsBattle )
			{
				// Movement during battle is only logged here; the method does not return, so the
				// move is still applied.
				A2X.LogError( "[귀신탐색] 이사람은 전투중인데 왜 이동 패킷이 왔냐  : " + otherPlayer.Actor.Status.NAME );
			}

			if ( otherPlayer.last_move_time > fMoveTime )
			{
				A2X.Log( "plr=" + ( otherPlayer.Actor != null ? otherPlayer.Actor.Status.NAME : otherPlayer.usn ) + " ignore last_move_time=" + otherPlayer.last_move_time + " moveTime=" + fMoveTime );
				return;
			}
			// State is recorded even when Actor is null, so LobbyOtherLoading can resume the move
			// once the actor is built.
			otherPlayer.MoveType = MovingTypes.MOVING_TARGET;

			otherPlayer.Pos1 = pos1;
			otherPlayer.Pos2 = pos2;
			otherPlayer.last_move_time = fMoveTime;

			if ( otherPlayer.Actor != null )
			{
				otherPlayer.Actor.Move( pos1, pos2, null );
			}
		}
	}

	/// <summary>
	/// Ends a move at pos and faces dir. A field player in battle returns before the timestamp
	/// check, so its last_move_time is left unchanged.
	/// </summary>
	public void On_MoveStop( string usn, Vector3 pos, Vector3 dir, float fMoveTime, bool foreceStop = false )
	{
		OtherPlayer op = null;
		if ( m_OtherPlayers.TryGetValue( usn, out op ) == false )
		{
			return;
		}

		if ( op is FieldOtherPlayer && ( op as FieldOtherPlayer ).IsBattle )		//전투중일 때에는 이동이 끝나도 위치 동기화를 하지 않는다
		{
			return;
		}

		if ( op.last_move_time > fMoveTime )
		{
			return;
		}

		op.MoveType = MovingTypes.MOVING_NONE;
		// On a stop, Pos1 stores the grounded stop point and Pos2 stores a facing direction, not a
		// destination. LobbyOtherLoading reads Pos2 that way for MOVING_NONE and MOVING_STOPPED.
		op.Pos1 = CActor.GetGroundY( pos );
		op.Pos2 = dir;
		op.last_move_time = fMoveTime;
		

		if ( op.Actor != null )
		{
			// Copying the actor's own height makes the distance test below horizontal only.
			pos.y = op.Actor.transform.position.y;

			// Thresholds are squared distances, 9 for 3 units and 1 for 1 unit. An actor 2 units
			// away gives d = 4 and walks to the spot. At 4 units d = 16, so it snaps. At 0.5 units
			// d = 0.25, so it just stands.
			float d = ( op.Actor.transform.position - pos ).sqrMagnitude;
			// foreceStop snaps at any distance; SetFieldPlayerPosition and SpawnFieldUser pass
			// true so a newly placed actor appears exactly at the reported point.
			if ( d > 9.0f || foreceStop )
			{
				op.Actor.transform.position = CActor.GetGroundY( pos );
				op.Actor.transform.rotation = Quaternion.LookRotation( dir, Vector3.up );
				op.Actor.FieldStand();
			}
			else if( d > 1.0f )
			{
				op.Actor.Move( op.Actor.Position, CActor.GetGroundY( pos ) );
			}
			else
			{
				op.Actor.FieldStand();
			}
		}
	}

	public void ClearOtherUsers_LobbyToDungeon()
	{
		// Actors are unparented before the group is replaced, so they survive into the dungeon
		// even though the dictionary no longer tracks them.
		foreach ( KeyValuePair<string, OtherPlayer> pair in m_OtherPlayers )
		{
			OtherPlayer op = pair.Value;
			if ( op.Actor != null )
			{
				op.Actor.transform.parent = null;
			}
		}

		// Stopping the coroutines stops any GetLobbyUserSequence before its end, so the loading
		// flag must be reset here or later sequences would wait forever.
		StopAllCoroutines();
		m_IsLobbyUserLoading = false;
		CreateOtherPlayerParent();
		m_OtherPlayers.Clear();
	}

	public void ClearOtherUsers()
	{
		foreach ( KeyValuePair<string,OtherPlayer> pair in m_OtherPlayers )
		{
			OtherPlayer op = pair.Value;
			if ( op.Actor != null )
			{
				// Unlike the lobby-to-dungeon variant, actors are destroyed here, and the shared
				// loading list is emptied as well.
				Destroy( op.Actor.gameObject );
			}
		}

		StopAllCoroutines();
		m_IsLobbyUserLoading = false;
		m_OtherPlayers.Clear();
		LobbyUserLoadingInfo.LoadingUserInfoList.Clear();
		CreateOtherPlayerParent();
	}

	public void ShowOtherPlayer( bool show )
	{
		// Entries that are still placeholders are skipped; their actors take the stored value when
		// created.
		isShowOther = show;

		foreach ( KeyValuePair<string, OtherPlayer> pair in m_OtherPlayers )
		{
			OtherPlayer op = pair.Value;
			if ( op.Actor != null )
				op.Actor.SetActive( isShowOther );
		}
	}

	public OtherPlayer FindOtherPlayer( string usn )
	{
		OtherPlayer op = null;
		m_OtherPlayers.TryGetValue( usn, out op );
		// Returns null when the usn is not registered.
		return op;
	}

	/// <summary>
	///	server에서 바닥으로 보내준 게 아님 저쪽에 애들 밀어줌
	/// </summary>
	public void SetGroundYAll()
	{
		// Same as OnGroundAll with checkCam false, but it iterates this object's dictionary
		// directly.
		foreach ( KeyValuePair<string, OtherPlayer> pair in m_OtherPlayers )
		{
			OtherPlayer op = pair.Value;
			if ( op.Actor != null )
			{
				CActor.SetGroundY( op.Actor, false, 0.01f );
			}
		}
	}

	public FieldOtherPlayer FindFieldPlayer( int objectId )
	{
		// Linear scan over all entries. Lobby entries fail the cast and are skipped, and the first
		// match is returned.
		foreach ( KeyValuePair<string, OtherPlayer> pair in m_OtherPlayers )
		{
			FieldOtherPlayer fieldPlayer = pair.Value as FieldOtherPlayer;
			if ( fieldPlayer != null && fieldPlayer.ObjectId == objectId )
			{
				return fieldPlayer;
			}
		}
		return null;
	}

	public FieldOtherPlayer FindFieldPlayer( string name )
	{
		// Matches on the displayed NAME, so with duplicate names the first entry the dictionary
		// enumerates wins.
		foreach ( KeyValuePair<string, OtherPlayer> pair in m_OtherPlayers )
		{
			FieldOtherPlayer fieldPlayer = pair.Value as FieldOtherPlayer;
			if ( fieldPlayer != null && fieldPlayer.Actor.Status.NAME == name )
			{
				return fieldPlayer;
			}
		}
		return null;
	}

	public void AddOtherPlayer( OtherPlayer op )
	{
		// A null player or usn cannot be used as a key, so it is rejected.
		if ( op == null || op.usn == null )
		{
			A2X.LogError( "op == null || op.usn == null" );
			return;
		}

		// A repeated usn replaces the old entry. DelOtherPlayer removes it and destroys its actor,
		// then the new entry is added, so Add cannot throw on a duplicate key.
		if ( m_OtherPlayers.ContainsKey( op.usn ) )
		{
			A2X.Log( "error : 이미 존재하는 유저!" );
			DelOtherPlayer( op.usn );
		}
		m_OtherPlayers.Add( op.usn, op );
	}

	public void On_DelOtherPlayer_Lobby( fastJSON.JsonData data )
	{
		string usn = data.GetString( "usn" );
		// The server may name the local user, and the local player is never stored here.
		if ( UserAccount.USN == usn )
		{
			A2X.Log( "[ DEL ERROR ] = 자기자신은 지우면 안되! (" + data + ")" );
			return;
		}

		DelOtherPlayer( usn );
	}

	public void DelOtherPlayer( int object_id )
	{
		// FindFieldPlayer returns null for an unknown object id; the overload below ignores null.
		OtherPlayer op = FindFieldPlayer(object_id);

		DelOtherPlayer(op);
	}

	public void DelOtherPlayer( string usn )
	{
		if ( usn.IsNullOrEmpty() )
		{
			A2X.LogError( "usn.IsNullOrEmpty()" );
			return;
		}

		// Marks any pending load for this usn as "deleted" even if no entry exists yet.
		// GetLobbyUserSequence checks this flag before and after caching, so the actor is never
		// built.
		LobbyUserLoadingInfo info = LobbyUserLoadingInfo.LoadingUserInfoList.Find(
			( LobbyUserLoadingInfo in_Info ) => { return in_Info.usn == usn; } );
		if ( info != null )
		{
			info.loadingState = "deleted";
		}

		OtherPlayer op = null;
		if ( m_OtherPlayers.ContainsKey( usn ) )
		{
			op = m_OtherPlayers[usn];
			DelOtherPlayer( op );
		}
	}

	/// <summary>
	/// Removes the entry, drops it as the current menu target, then removes its tomb and nickname
	/// label before destroying the actor. A placeholder without an actor is only removed from the
	/// dictionary and the target.
	/// </summary>
	public void DelOtherPlayer( OtherPlayer op )
	{
		if ( op == null )
			return;

		if ( m_OtherPlayers.ContainsKey( op.usn ) )
		{
			m_OtherPlayers.Remove( op.usn );
		}
		else
		{
			A2X.LogError( "DelOtherPlayer m_OtherPlayers.ContainsKey(op.usn) : " + op.usn );
		}

		CharMenu.LostTarget(op.usn);

		if ( op.Actor != null )
		{
			if ( Tomb.Find(op.Actor) != null )
			{
				Tomb.Remove( op.Actor );
			}

			Label_Nickname.Remove( op.Actor );
			A2X.Log( "[ DEL ] = " + op.usn );
			Destroy( op.Actor.gameObject );
		}
		else
		{
			A2X.LogError( "DelOtherPlayer  op.Actor == null" );
		}
	}

	public void UpdateOtherPlayer( fastJSON.JsonData data )
	{
		string usn = data.GetString( "usn" );
		OtherPlayer op = FindOtherPlayer( usn );
		if ( op == null || op.Actor == null )
		{
			return;
		}

		fastJSON.JsonData item = data.GetObject( "item" );
		string charId   = item.GetString("char_id");
		// Item changes only apply when they belong to the character currently shown for this
		// player (ViewCharID); other characters' gear is ignored.
		if ( op.Actor.ViewCharID != charId )
		{
			return;
		}
		string type      = item.GetString("type");
		ItemTypes itemTypes = type.ParseEnum<ItemTypes>();
		bool isEquip     = item.GetBool("is_equip");
		string newItemId = item.GetString("id");

		// The player is showing an ally when the viewed character differs from their own CHARID.
		// In that case costume and weapon go through the ally setters.
		bool isAlly = (op.Actor.ViewCharID == op.Actor.Status.CHARID) == false;

		if ( itemTypes == ItemTypes.Costume )
		{
			// An unequip is expressed as an empty item id, which the setters below receive.
			if ( isEquip == false && newItemId.IsNullOrEmpty() == false )
			{
				newItemId = "";
			}

			if ( isAlly )
				op.Actor.SetAllyCostume( newItemId );
			else
				op.Actor.SetCostume( newItemId );
		}
		else if ( itemTypes == ItemTypes.Weapon )
		{
			if ( isEquip == false && newItemId.IsNullOrEmpty() == false )
			{
				newItemId = "";
			}

			if ( isAlly )
				op.Actor.SetAllyWeapon( newItemId );
			else
				op.Actor.ChangeWeapon( newItemId );
		}
		else if ( itemTypes == ItemTypes.Armor )
		{
			// Armor changes are not shown on an ally model.
			if ( isAlly )
				return;

			// The armor info is looked up before the branch, but only the unequip path uses it, to
			// find which slot to clear.
			ArmorInfo info = GameData_EX<ArmorData, ArmorInfo>.GetData( newItemId );
			if ( isEquip )
				op.Actor.ChangeArmor( newItemId );
			else
				op.Actor.UnEquipItem( CAlly.GetArmorSlot( info.Type ) );
		}
		// Reached for every item type that passes the checks above, including types not handled
		// here.
		op.Actor.WeaponEffect();
	}

	/// <summary>
	/// Switches which character a player is shown as. An empty id means their own character: the
	/// ally model is cleared and armor, costume and weapon are rebuilt from the appearance.
	/// Otherwise the ally model is applied from leader_id and id.
	/// </summary>
	public void ChangeViewPlayer( fastJSON.JsonData data )
	{
		string usn = data.GetString( "usn" );
		OtherPlayer op = FindOtherPlayer( usn );
		if ( op == null || op.Actor == null )
		{
			return;
		}

		string leaderID  = data.GetString("leader_id");
		string charID    = data.GetString("id");
		fastJSON.JsonData item = data.GetObject( "appearance" );

		if ( charID.IsNullOrEmpty() )
		{
			op.Actor.SetAllyModel( string.Empty, string.Empty, string.Empty, string.Empty );
			string[] armorTags = { "armor_helmet", "armor_body", "armor_pants",
										 "armor_hand", "armor_foot" };

			// Each tag is read from the appearance and parsed as an EquipSlot name. An empty id
			// restores that slot's base model; otherwise the armor is equipped.
			foreach ( var tag in armorTags )
			{
				string armorid = item.GetObject( tag ).GetString( "id" );
				if ( armorid.IsNullOrEmpty() )
				{
					op.Actor.EquipBaseModel( StringExtension.ParseEnum<EquipSlot>( tag, true ) );
				}
				else
				{
					op.Actor.ChangeArmor( armorid );
				}
			}

			string costumeid = item.GetObject("costume").GetString("id");
			if ( costumeid.IsNullOrEmpty() == false )
			{
				op.Actor.SetCostume( costumeid );
			}

			string weaponID = item.GetObject("weapon").GetString("id");
			// The weapon is applied even when its id is empty, unlike the costume above.
			op.Actor.ChangeWeapon( weaponID );
			op.Actor.WeaponID = weaponID;
			op.Actor.WeaponLv = item.GetObject("weapon").GetInt("level");

			//무기 포지션
			op.Actor.InstantAnimation( "idle_01", null, 0.15f );
		}
		else
		{
			string weaponID  = item.GetObject("weapon").GetString("id");
			string costumeID = item.GetObject("costume").GetString("id");

			op.Actor.SetAllyModel( leaderID, charID, weaponID, costumeID );
			op.Actor.WeaponID = weaponID;
			op.Actor.WeaponLv = item.GetObject("weapon").GetInt("level");

			//무기 포지션
			op.Actor.InstantAnimation( "idle_01", null, 0.15f );
		}
	}

	/// <summary>
	/// Caches the character's assets first; only in the callback is the actor built and registered
	/// through LobbyOtherLoading, and the result handed to onAsyncLoad.
	/// </summary>
	public static void CreatePlayerAsync( fastJSON.JsonData data, System.Action<COtherHero> onAsyncLoad)
	{
		fastJSON.JsonData account     = data.GetObject("account");
		string            lobbyUSN    = account.GetString("usn");

		LobbyUserLoadingInfo loadInfo = new LobbyUserLoadingInfo( lobbyUSN, data, isCharUpdate: false );
		loadInfo.CachingList( () =>
		{
			COtherHero lobbyOtherHero = MonoSingleton<OtherPlayerManager>.instance.LobbyOtherLoading(loadInfo.loadingInfo);
			if ( onAsyncLoad != null )
			{
				onAsyncLoad( lobbyOtherHero );
			}
		});
	}

	/// <summary>
	/// Builds an actor from character summary data, parents it under the group, applies any ally
	/// view, then prepares labels, effects, physics and visibility.
	/// </summary>
	public static COtherHero CreatePlayer(fastJSON.JsonData data)
	{
		COtherHero other = CreateOtherHero(data);
		other.gameObject.transform.parent = MonoSingleton<OtherPlayerManager>.instance.m_OtherPlayerGroup.transform;

		fastJSON.JsonData allys = null;
		fastJSON.JsonData ally  = null;
		if ( data.ContainsKey( "allys" ) )
			allys = data.GetObject( "allys" ); //viewAlly
		if ( data.ContainsKey( "ally" ) )
			ally = data.GetObject( "ally" ); //보고 있는 캐릭터 id

		// A NAME equal to the USN is replaced by "???".
		if ( other.Status.NAME == other.Status.USN )
		{
			other.Status.NAME = "???";
		}

		MakeCharacter( other );

		fastJSON.JsonData character = data.GetObject("character");
		fastJSON.JsonData appearance   = character.GetObject("appearance");
		string viewerID = data.GetString("viewer");
		// When the viewed character is not the player's own, "ally" takes precedence over "allys".
		// With neither key, the own model from MakeCharacter stays.
		if ( other.Status.CHARID != viewerID )
		{
			if ( ally != null )		//끼어있는 동료 ally
			{
				string leaderID = ally.GetString("id");
				fastJSON.JsonData allyAppearance = ally.GetObject( "appearance" );
				if ( allyAppearance != null )
				{

					string weaponID = allyAppearance.GetObject("weapon").GetString("id");
					string costumeID = allyAppearance.GetObject("costume").GetString("id");
					other.SetAllyModel( viewerID, leaderID, weaponID, costumeID );
					other.WeaponID = weaponID;
					other.WeaponLv = allyAppearance.GetObject("weapon").GetInt("level");
				}
			}
			else if ( allys != null )	//포메이션 하고있는 동료
			{
				fastJSON.JsonData viewerAlly = null;
				string leaderID = allys.GetString("id");
				// If no entry matches the viewer id, the loop ends with viewerAlly set to the last
				// element. With three entries and no match, the third one's appearance is used. An
				// empty array leaves it null.
				for ( int i = 0; i < allys.Count; i++ )
				{
					viewerAlly = allys[i] as fastJSON.JsonData;
					string itemId = viewerAlly.GetString("item_id");
					if ( itemId == viewerID )
					{
						break;
					}
				}

				if ( viewerAlly != null )
				{
					fastJSON.JsonData allyAppearance = viewerAlly.GetObject("appearance");
					string weaponID = allyAppearance.GetObject("weapon").GetString("id");
					string costumeID = allyAppearance.GetObject("costume").GetString("id");
					other.SetAllyModel( viewerID, leaderID, weaponID, costumeID );
					other.WeaponID = weaponID;
					other.WeaponLv = allyAppearance.GetObject("weapon").GetInt("level");
				}
			}
		}
		else
		{
			other.WeaponID = appearance.GetObject("weapon").GetString("id");
			other.WeaponLv = appearance.GetObject("weapon").GetInt("level");
		}

		other.UpdateWhenOffscreen( false );

		// Labels are not created while the active scene name contains "Loading"; CreateNameLabels,
		// started from Initilize, creates them afterwards.
		if ( SceneManager.GetActiveScene().name.Contains( "Loading" ) == false )
		{
			Label_Nickname.Create(other);
		}

		other.WeaponEffect();

		// Collider setup is always done; gravity only when grounding does not use raycasts.
		// CreateOtherHero applies the same rule.
		if ( CActor.useRaycastOnGround )
		{
			other.PrepareCollider();
		}
		else
		{
			other.PrepareGravity();
			other.PrepareCollider();
		}

		other.SetActive( isShowOther );
		return other;
	}

	public static COtherHero CreateOtherHero(fastJSON.JsonData data )
	{
		fastJSON.JsonData character  = data.GetObject( "character" );
		fastJSON.JsonData appearance = character.GetObject("appearance");
		// Gender chooses which hero model ActorManager creates.
		string gender = appearance.GetString("gender");

		COtherHero other = ActorManager.CreateHero<COtherHero>(gender);

		ActorManager.SettingOtherHero( other, data );

		if ( CActor.useRaycastOnGround )
		{
			other.PrepareCollider();
		}
		else
		{
			other.PrepareGravity();
			other.PrepareCollider();
		}

		//무기 포지션 잡기 위해서
		if ( appearance.ContainsKey("weapon") )
		{
			other.WeaponID = appearance.GetObject("weapon").GetString("id");
			other.WeaponLv = appearance.GetObject("weapon").GetInt("level");
		}

		return other;
	}

	/// <summary>
	/// Same construction from already parsed feature, status and account objects. The weapon comes
	/// from the feature, not from JSON.
	/// </summary>
	public static COtherHero CreateOtherHero(CFeature feature, CStatus status, AccountInfo account)
	{
		COtherHero other = ActorManager.CreateHero<COtherHero>( feature.Gender );

		other.Feature = feature;
		other.Status = status;
		other.Account = account;

		if (CActor.useRaycastOnGround)
		{
			other.PrepareCollider();
		}
		else
		{
			other.PrepareGravity();
			other.PrepareCollider();
		}

		other.WeaponID = feature.WeaponId;
		other.WeaponLv = feature.WeaponLv;

		return other;
	}

	/// <summary>
	/// Synchronous build: body from Feature, then the weapon or the base weapon model, then either
	/// the armor set or a costume, never both.
	/// </summary>
	public static void MakeCharacter(COtherHero other)
	{
		other.DefaultBody( other.Feature );

		if ( string.IsNullOrEmpty( other.Feature.WeaponId ) == false )
		{
			other.ChangeWeapon( other.Feature.WeaponId );
		}
		else
		{
			other.EquipBaseModel( EquipSlot.Weapon );
		}

		if ( string.IsNullOrEmpty( other.Feature.CostumeID ) == true )
		{
			other.ChangeArmor( other.Feature.ArmorIds );
		}
		else
		{
			other.SetCostume( other.Feature.CostumeID );
		}
	}

	public static void MakeCharacterAsync(COtherHero other, System.Action onAsyncLoad)
	{
		// Runs on the singleton instance, so ClearOtherUsers and ClearOtherUsers_LobbyToDungeon,
		// which stop all coroutines, also stop it.
		instance.StartCoroutine( eMakeCharacterAsync( other, onAsyncLoad ) );
	}

	/// <summary>
	/// Builds the look in three steps, each waiting for its async callback before the next starts.
	/// First face, body color, hair and hair color, then weapon, then armor or costume.
	/// </summary>
	public static IEnumerator eMakeCharacterAsync(COtherHero other, System.Action onAsyncLoad = null)
	{
		CFeature feature = other.Feature;

		Dictionary<EquipSlot, string> ids = new Dictionary<EquipSlot, string>();
		ids.Add( EquipSlot.Weapon,       other.Feature.WeaponId                  );
		ids.Add( EquipSlot.Armor_Body,   other.Feature.ArmorIds[EquipSlot.Armor_Body  ] );
		ids.Add( EquipSlot.Armor_Helmet, other.Feature.ArmorIds[EquipSlot.Armor_Helmet]);
		ids.Add( EquipSlot.Armor_Pants,  other.Feature.ArmorIds[EquipSlot.Armor_Pants ]);
		ids.Add( EquipSlot.Armor_Foot,   other.Feature.ArmorIds[EquipSlot.Armor_Foot  ]);
		ids.Add( EquipSlot.Armor_Hand,   other.Feature.ArmorIds[EquipSlot.Armor_Hand  ]);
		TimeChecker timeCheck = TimeChecker.Get();

		bool isLoad = false;

		TimeChecker timeCheck1 = TimeChecker.Get();
		other.ChangeFaceAsync( feature.FaceType, () =>
		{
			other.ChangeBodyColor( feature.BodyColorId );
			other.ChangeHairStyleAsync( feature.HairStyle, () =>
			{
				other.ChangeHairColor( feature.HairColorId );
				isLoad = true;
			});
		});

		// Polls once per frame. The coroutine does not continue until the callback sets isLoad.
		while ( isLoad == false )
			yield return null;
		timeCheck1.Print("face " + other.Status.NAME);

		isLoad = false;
		timeCheck1 = TimeChecker.Get();

		// An empty weapon id removes the weapon slot instead of loading a weapon.
		if ( string.IsNullOrEmpty( other.Feature.WeaponId ) == true )
		{
			other.UnEquipItemAsync( EquipSlot.Weapon, () =>
			{
				isLoad = true;
			} );
		}
		else
		{
			other.ChangeWeaponAsync( other.Feature.WeaponId, () =>
			{
				isLoad = true;
			} );
		}

		while ( isLoad == false )
			yield return null;
		timeCheck1.Print("weapon " + other.Status.NAME);

		isLoad = false;

		// As in MakeCharacter, a costume replaces the armor set, so only one of the two async
		// loads runs.
		if ( string.IsNullOrEmpty( other.Feature.CostumeID ) == true )
		{
			timeCheck1 = TimeChecker.Get();
			other.ChangeArmorAsync( other.Feature.ArmorIds, () =>
			{
				isLoad = true;
				timeCheck1.Print("armor " + other.Status.NAME);
			} );
		}
		else
		{
			timeCheck1 = TimeChecker.Get();
			other.SetCostumeAsync( other.Feature.CostumeID, false,
				() =>
			{
				isLoad = true;
				timeCheck1.Print("costume " + other.Status.NAME);
			} );
		}

		while ( isLoad == false )
			yield return null;

		timeCheck.Print("MakeCharacterAsync " + other.Status.NAME);

		if ( onAsyncLoad != null )
		{
			onAsyncLoad();
		}
	}

	public void On_EntryLobby( fastJSON.JsonData data )
	{
		// Every entry is cleared first, so the lobby list replaces the current players; null data
		// leaves the lobby empty.
		ClearOtherUsers();

		if ( data == null )
			return;

		List<string> usn_list = new List<string>();

		int otherPlayer = data.Count;
		for ( int i = 0; i < otherPlayer; i++ )
		{
			fastJSON.JsonData   user = data[i] as fastJSON.JsonData;
			string otherUsn     = user.GetString("usn");

			// A usn repeated in the list, or the local user's own, is skipped.
			if ( m_OtherPlayers.ContainsKey( otherUsn ) )
				continue;

			if ( UserAccount.USN == otherUsn )
				continue;

			string otherName    = user.GetString("name");
			A2X.Log( "[" + (i + 1) + "]" + "Entry " + otherUsn + " " + otherName );

			Vector3 firstPos  = Utils.JsonToVector3( user.GetObject("pos") );
			Vector3 dest      = Utils.JsonToVector3( user.GetObject("tpos") );

			// Placeholders get grounded positions and movement state now; actors come later from
			// GetLobbyUserSequence.
			firstPos = CActor.GetGroundY( firstPos );
			OtherPlayer op = new LobbyOtherPlayer( otherUsn, firstPos, dest );
			// Stored so LobbyOtherLoading can place a moving player at its current point along the
			// path.
			op.MoveType    = (MovingTypes)user.GetInt("move_type");
			op.last_move_time = user.GetFloat("move_time");

			AddOtherPlayer( op );
			usn_list.Add( otherUsn );
		}

		if ( usn_list.Count > 0 )
		{
			StartCoroutine( GetLobbyUserSequence(usn_list) );
		}
	}

	/// <summary>
	/// Runs in two phases: summaries are requested in batches of three, then each surviving user's
	/// assets are cached and the actor is built, one user at a time.
	/// </summary>
	IEnumerator GetLobbyUserSequence( List<string> usn_list )
	{
		// Waits for an earlier sequence to finish, so batches from On_EntryLobby and
		// On_ChannelInfo never run together.
		while ( m_IsLobbyUserLoading )
			yield return null;
		m_IsLobbyUserLoading = true;

		UISlider slider = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/_BaseObj/VoiceProgressBar").GetComponent<UISlider>();
		UILabel  sliderLabel = slider.GetComponentInChildren<UILabel>();
		slider.gameObject.AddComponent<UIPanel>().depth = 0;

		sliderLabel.text = "Recv data...";

		TimeChecker timeCheck = TimeChecker.Get("Lobby user load start");
		fastJSON.JsonData           userInfos = new fastJSON.JsonData();
		List<string> sendUserList = new List<string>();

		// Float, so the progress division below is not an integer division.
		float totCount = usn_list.Count;
		bool isRecv;

		while ( usn_list.Count != 0 )
		{
			sendUserList.Clear();
			// Takes up to three usns from the front. With 7 usns the batches are 3, 3 and 1; the
			// last batch ends through the break.
			for ( int i = 0; i < 3; i++ )
			{
				sendUserList.Add( usn_list[0] );
				usn_list.RemoveAt( 0 );

				if ( usn_list.Count == 0 )
					break;
			}

			//한명씩 보내지 말고 한번에 여러명 보냄 -_-
			isRecv = false;
			ClientNet.webServer.REQ_CharacterInfo("Summary", sendUserList, false, false, (rcode, user_list) =>
			{
				// isRecv is set for any rcode, so a failed batch is skipped and the loop moves on
				// without those users.
				isRecv = true;
				if ( rcode == 0 )
				{
					for ( int i = 0; i < user_list.Count; i++ )
					{
						fastJSON.JsonData user = user_list[i] as fastJSON.JsonData;
						string usn = user.GetObject("account").GetString("usn");
						LobbyUserLoadingInfo info = new LobbyUserLoadingInfo( usn, user, isCharUpdate: true );
						// Progress is the shared list's count over the number of usns requested.
						slider.value = LobbyUserLoadingInfo.LoadingUserInfoList.Count / totCount;
					}
				}
			});

			while ( isRecv == false )
				yield return null;
		}

		sliderLabel.text = "Load data...";

		TimeChecker timechecker = TimeChecker.Get("lobby user load start!!");
		// Uses the shared list filled during the first phase, so entries marked "deleted" by
		// DelOtherPlayer in the meantime are skipped.
		for ( int i = 0; i < LobbyUserLoadingInfo.LoadingUserInfoList.Count; i++ )
		{
			if( LobbyUserLoadingInfo.LoadingUserInfoList[i].loadingState == "deleted" )
				continue;

			bool isLoad = false;

			// A separate info object with an empty usn and isCharUpdate false is used only to
			// cache assets; the list entry itself is not replaced.
			LobbyUserLoadingInfo loadInfo = new LobbyUserLoadingInfo( string.Empty,
				LobbyUserLoadingInfo.LoadingUserInfoList[i].loadingInfo, isCharUpdate: false );
			yield return StartCoroutine( loadInfo.eCachingList() );

			// 바로 위 프레임에서 삭제될 수 있음! 그러니깐 체크 후 보냄
			if ( LobbyUserLoadingInfo.LoadingUserInfoList[i].loadingState == "deleted" )
				continue;

			LobbyOtherLoading( LobbyUserLoadingInfo.LoadingUserInfoList[i].loadingInfo );

			// The 0.3 second pause spreads actor creation over time instead of building everyone
			// in one frame.
			yield return new WaitForSeconds( 0.3f );
			slider.value = (float)i / LobbyUserLoadingInfo.LoadingUserInfoList.Count;
		}

		timechecker.Print("lobby user load end!!");
		Destroy( slider.gameObject );
		// Emptying the shared list releases LobbyOthersLoading, which waits for it to be empty.
		LobbyUserLoadingInfo.LoadingUserInfoList.Clear();
		m_IsLobbyUserLoading = false;
		timeCheck.Print("load end lobby user!!");
		yield return null;
	}

	/// <summary>
	/// Reconciles the registry with a channel's user list. Known users get new positions, unknown
	/// users become placeholders that are loaded, and known users missing from the list are
	/// deleted. Ignored while a dungeon scene exists.
	/// </summary>
	public void On_ChannelInfo( fastJSON.JsonData data )
	{
		if ( DungeonScene.Instance != null )
			return;

		fastJSON.JsonData channel   = data.GetObject("channel");
		fastJSON.JsonData user_list = channel.GetArray( "user_list" );

		List<string> cur_list = new List<string>();
		List<string> add_list = new List<string>();

		// cur_list starts as every known usn; each user found in the packet is removed from it, so
		// what remains are the users who left.
		foreach ( var op in m_OtherPlayers.Values )
		{
			cur_list.Add( op.usn );
		}

		foreach ( fastJSON.JsonData other in user_list.ListData )
		{
			string           usn       = other.GetString("usn");
			if ( UserAccount.USN == usn )
			{
			}
			else
			{
				//이동완료 위치
				Vector3 pos1  = Utils.JsonToVector3( other.GetObject("pos") );
				Vector3 dest  = Utils.JsonToVector3( other.GetObject("tpos") );
				MovingTypes moveType = (MovingTypes)other.GetInt("move_type");
				float moveTime = other.GetFloat("move_time");

				if ( cur_list.Contains( usn ) )
				{
					cur_list.Remove( usn );
					OtherPlayer op = FindOtherPlayer( usn );
					if ( op == null )
					{
						A2X.LogError( "Can`t find OtherPlayer : " + usn );
					}
					else
					{
						op.Pos1 = pos1;
						op.Pos2 = dest;
						if ( op.Actor != null )
						{
							if ( moveType == MovingTypes.MOVING_TARGET )
							{
								// A positive move time extrapolates the start point toward dest at
								// speed 5 before the move resumes.
								if ( moveTime > 0.0f )
								{
									pos1 = ActorMoveController.CalcPlayerPosition(pos1, dest, moveTime, 5.0f);
									op.Pos1 = pos1;
								}

								// On_MoveToTarget still drops the move if the stored
								// last_move_time is later than moveTime.
								On_MoveToTarget( op.usn, pos1, dest, moveTime );
							}
							else
							{
								// Uses localPosition; the actor's parent is the group under this
								// manager.
								op.Actor.transform.localPosition = pos1;
							}
						}
						else
						{
							// Without an actor only the movement state is stored, for
							// LobbyOtherLoading to use.
							op.last_move_time = moveTime;
							op.MoveType       = moveType;
						}
					}
				}
				else
				{
					string name = other.GetString("name");

					// Only true when the same usn appears twice in the packet: the first
					// occurrence added the entry, and cur_list never held it.
					if ( m_OtherPlayers.ContainsKey( usn ) )
					{
						A2X.LogWarning( "Duplicate usn" );
					}
					else
					{
						OtherPlayer op = new LobbyOtherPlayer(usn, pos1, dest);
						op.MoveType = moveType;
						op.last_move_time = moveTime;
						AddOtherPlayer( op );
						add_list.Add( usn );
					}
				}
			}
		}

		foreach ( var leaveUserId in cur_list )
		{
			//여기 두번 들어옴 계속 정리 안하고 유지하는 중
			if ( UserAccount.USN == leaveUserId )
				return;

			DelOtherPlayer( leaveUserId );
		}

		if ( add_list.Count > 0 )
		{
			StartCoroutine( GetLobbyUserSequence(add_list) );
		}
	}

	public void On_AddLobbyUser( fastJSON.JsonData data )
	{
		if ( DungeonScene.Instance != null )
			return;

		string usn = data.GetString( "usn" );
		if ( UserAccount.USN == usn )
		{
			return;
		}

		// The destination is zero, and MoveType keeps whatever LobbyOtherPlayer sets by default.
		Vector3 pos = Utils.JsonToVector3( data.GetObject("pos") );
		AddOtherPlayer( new LobbyOtherPlayer(usn, pos, Vector3.zero) );

		// Single-user request; the reply goes to On_OtherCharInfo, which loads the actor.
		ClientNet.webServer.REQ_CharacterInfo( "Summary", usn, false, false, On_OtherCharInfo );
	}

	public void On_OtherCharInfo( int rcode, fastJSON.JsonData data )
	{
		if ( rcode == 0 )
		{
			// A failed request (nonzero rcode) leaves the placeholder without an actor.
			StartCoroutine( LobbyOthersLoading(data) );
		}
	}

	IEnumerator LobbyOthersLoading( fastJSON.JsonData user_list )
	{
		// Waits until no GetLobbyUserSequence is in its second phase, since that phase holds
		// entries in the shared list.
		while ( LobbyUserLoadingInfo.LoadingUserInfoList.Count != 0 )
		{
			yield return null;
		}

		// Every user starts caching at once; each callback decrements the counter, and building
		// starts only when it reaches zero.
		int nCompleteCount = user_list.Count;

		int count = user_list.Count;
		for ( int i = 0; i < count; i++ )
		{
			fastJSON.JsonData user = user_list[i] as fastJSON.JsonData;
			LobbyUserLoadingInfo loadInfo = new LobbyUserLoadingInfo( string.Empty, user, isCharUpdate: false );
			loadInfo.CachingList( () =>
			{
				nCompleteCount--;
			});
		}

		while ( nCompleteCount != 0 )
		{
			yield return null;
		}

		count = user_list.Count;

		for ( int i = 0; i < count; i++ )
		{
			fastJSON.JsonData user = user_list[i] as fastJSON.JsonData;
			LobbyOtherLoading(user);
			// Actors are built 0.6 seconds apart.
			yield return new WaitForSeconds( 0.6f );
		}
	}

	COtherHero LobbyOtherLoading( fastJSON.JsonData user )
	{
		string nickName = user.GetObject("account").GetString("nick_name");

		TimeChecker TimeCheck = TimeChecker.Get(nickName);

		LobbyOtherPlayer lop = null;

		// The actor is built before the entry is looked up, so a player deleted during caching
		// gets a new entry here.
		COtherHero other = CreatePlayer( user );
		string usn       = other.Status.USN;
		// An entry of another OtherPlayer type fails the cast. AddOtherPlayer then replaces it,
		// destroying its actor.
		lop = FindOtherPlayer(usn) as LobbyOtherPlayer;
		// OtherPlayer마저 지워지지 않았나보다.
		if ( lop == null )
		{
			lop = new LobbyOtherPlayer();
			lop.usn = usn;
			AddOtherPlayer( lop );
		}

		lop.Actor = other;

		if ( lop.MoveType == MovingTypes.MOVING_TARGET ) //이동 중
		{
			// Recomputes the current point from the stored path and time using the actor's
			// MoveSpeed, so a player who kept walking appears mid-route.
			Vector3 curPos = ActorMoveController.CalcPlayerPosition( lop.Pos1, lop.Pos2, lop.last_move_time, lop.Actor.MoveSpeed);
			curPos = CActor.GetGroundY(curPos);
			On_MoveToTarget( lop.usn, curPos, lop.Pos2, lop.last_move_time );
		}
		else if ( lop.MoveType == MovingTypes.MOVING_NONE || lop.MoveType == MovingTypes.MOVING_STOPPED )
		{
			lop.Actor.StartSpawn(CActor.GetGroundY(lop.Pos1));//보는 방향 잡아줌
			lop.Actor.transform.rotation = Quaternion.LookRotation( lop.Pos2, Vector3.up );
		}

		TimeCheck.Print( "load complete : " + nickName );

		return other;
    }

    /// <summary>
    /// Builds every player listed in the map data's "plrs" one after another and queues them in
    /// m_SpawnWaitOthers for Initilize.
    /// </summary>
    public IEnumerator Loading()
	{
		foreach ( fastJSON.JsonData aUser in RandomTile.ms_MapDataJson.GetObject("plrs") )
		{
			//IEnumerator _LoadingOtherPlayer() 의 구동순서를 확정하기 위함.
			if ( m_SpawnWaitOthers.Count > 0 )
			{
				// Before the next player loads, the most recently queued one is hidden; the last
				// player loaded keeps the visibility LoadingOtherPlayer gave it.
				m_SpawnWaitOthers[m_SpawnWaitOthers.Count - 1].Actor.SetActive( false );
			}

			// Waiting for each coroutine keeps the queue in the same order as the "plrs" list.
			yield return StartCoroutine(LoadingOtherPlayer<FieldOtherPlayer>(aUser, other =>
			{
				m_SpawnWaitOthers.Add( other );

				(other as FieldOtherPlayer).ObjectId = aUser.GetInt("object_id");
				other.Actor.BattleObjectId = aUser.GetInt("object_id");

				other.Actor.Status.RANK        = aUser.GetInt("rank_level");

				other.Pos1      = Utils.JsonToVector3( aUser.GetArray("pos" ) );

				(other as FieldOtherPlayer).IsWipeout       = aUser.GetBool("is_wipeout");
			}));
		}
	}

	/// <summary>
	/// Reuses an existing entry of type T but always creates a new actor for it; only a new entry
	/// is added to the dictionary. on_end runs synchronously before the final yield.
	/// </summary>
	IEnumerator LoadingOtherPlayer<T>(fastJSON.JsonData aUser,  System.Action<OtherPlayer> on_end = null) where T : OtherPlayer, new()
	{
		fastJSON.JsonData char_data = aUser["data"] as fastJSON.JsonData;
		string usn = char_data.GetString("usn");

		//이미 존재함
		T op = null;
		op = FindOtherPlayer(usn) as T;

		bool isNewOther = false;
		if ( op == null )
		{
			isNewOther = true;
			op = new T();
		}
		op.Actor = CreatePlayer_battleServer( aUser );
		op.Actor.Status.RANK = aUser.GetInt("rank_level");
		// The key comes from the created actor's status, which CreatePlayer_battleServer reads
		// from data.usn.
		op.usn = op.Actor.Status.USN;

		if ( isNewOther == true )
		{
			AddOtherPlayer( op );
		}

		op.Actor.SetActive( isShowOther );

		if ( on_end != null )
		{
			on_end( op );
		}

		yield return null;
	}

	/// <summary>
	/// Builds an actor from battle server data. Status and body features are filled from "data".
	/// When the player is not shown as themselves, the ally flagged is_viewer in ally_mobs provides
	/// the model, weapon and costume.
	/// </summary>
	public static COtherHero CreatePlayer_battleServer(fastJSON.JsonData json_a_user, bool isIgnoreViweCharacter = false)
	{
		fastJSON.JsonData  char_data	= json_a_user.GetObject("data");
		fastJSON.JsonData  appearance	= char_data.GetObject("appearance");
		string gender = appearance.GetString("gender");

		COtherHero op = ActorManager.CreateHero<COtherHero>(gender);
		op.gameObject.transform.parent = MonoSingleton<OtherPlayerManager>.instance.m_OtherPlayerGroup.transform;

		// A fresh CStatus is assigned, so only the fields set below carry values.
		op.Status = new CStatus();
		{
			op.Status.IFF = IFFType.Ally;
			op.Status.ID = "Others";

			op.Status.USN = char_data.GetString("usn");

			string name = char_data.GetString("nick_name");
			op.Status.NAME = name;
			op.name = name;
			op.Status.LV = char_data.GetInt("level");
			op.Status.JOB = char_data.GetString("job_id");
			op.Status.ATTR = char_data.GetString("element_id");

			op.Feature.Gender = gender;
			op.Feature.FaceType = appearance.GetString("face_type");
			op.Feature.BodyColorId = appearance.GetString("body_color");
			op.Feature.HairStyle = appearance.GetString("hair_style");
			op.Feature.HairColorId = appearance.GetString("hair_color");

			op.DefaultBody( op.Feature );
		}

		bool is_viewer = json_a_user.GetBool("is_viewer");
		// isIgnoreViweCharacter forces the player's own appearance even when another character is
		// being viewed.
		if ( is_viewer == false && !isIgnoreViweCharacter )
    	{
			fastJSON.JsonData allys = json_a_user.GetArray("ally_mobs");

			// Only allies flagged is_viewer are applied; if several are flagged, the last one
			// wins.
			foreach ( fastJSON.JsonData ally in allys.ListData )
			{
				if ( ally.GetBool("is_viewer") == false )
					continue;
					
				string leaderId = ally.GetString("id");		//allys 리더 디비상 아이디
				string itemId   = ally.GetString("item_id");//끼인 캐릭터 디비상 아이디

				string weaponID  = string.Empty;
				string costumeID = string.Empty;


				fastJSON.JsonData allyAppearance = ally.GetObject("appearance");

				// Weapon and costume are resolved from their pk through the data tables; a missing
				// row leaves the id empty.
				int weaponItem = allyAppearance.GetObject("weapon").GetInt("pk");
				WeaponInfo info = GameData_EX<WeaponData, WeaponInfo>.GetData( weaponItem );
				if (info != null)
				{
					weaponID = info.Id;
				}

				CostumeInfo costumeItem = GameData_EX<CostumeData, CostumeInfo>.GetData( allyAppearance.GetObject("costume").GetInt("pk") );
				if ( costumeItem != null )
				{
					costumeID = costumeItem.Id;
				}

				op.SetAllyModel( itemId, leaderId, weaponID, costumeID );
				op.WeaponID = weaponID;
				op.WeaponLv = allyAppearance.GetObject("weapon").GetInt("level");
			}
		}
		else
		{
			PlayerHeros.JsonToOtherAppearance( op, appearance );
		}

		op.UpdateWhenOffscreen( false );

		if ( SceneManager.GetActiveScene().name.Contains( "Loading" ) == false )
		{
			Label_Nickname.Create(op);
		}

		// The base attack skill and its animation come from the hero data for the job id.
		HeroInfo heroInfo = HeroData.GetDataByJob( op.Status.JOB );
		op.Skill.SetBaseAttack( heroInfo.BasicSkillId, heroInfo.BasicSkillAni );

		op.WeaponEffect();
		return op;
	}

	public float GetRate()
	{
		// With no players listed, loading counts as complete (1).
		if ( RandomTile.ms_MapDataJson.GetObject("plrs").Count == 0 )
			return 1f;

		int other = m_OtherPlayers.Count;
		int total = RandomTile.ms_MapDataJson.GetObject("plrs").Count;
		// Ratio of registered players to listed ones; 3 registered of 4 listed gives 0.75.
		return other / (float)total;
	}

	/// <summary>
	/// Places a field player from a full state packet. A move is extrapolated at speed 5 and
	/// grounded before it resumes; any other state is a forced stop at pos facing tpos.
	/// </summary>
	public void SetFieldPlayerPosition( fastJSON.JsonData userData )
	{
		string usn = userData.GetString("usn");
		OtherPlayer otherPlayer = null;
		if ( m_OtherPlayers.TryGetValue(usn, out otherPlayer) == false )
		{
			return;
		}

		MovingTypes moveType = (MovingTypes)userData.GetInt("move_type");
		float moveTime = userData.GetFloat("move_time");
		Vector3 pos1       = Utils.JsonToVector3( userData.GetArray("pos") );
		Vector3 dest       = Utils.JsonToVector3( userData.GetArray("tpos") );

		if ( moveType == MovingTypes.MOVING_TARGET )
		{
			if ( moveTime > 0.0f )
			{
				pos1 = ActorMoveController.CalcPlayerPosition(pos1, dest, moveTime, 5.0f);
			}
			pos1 = CActor.GetGroundY( pos1, 0.01f );

			On_MoveToTarget( usn, pos1, dest, moveTime );
		}
		else
		{
			// On_MoveStop returns early for a field player in battle, so such a player is not
			// moved here.
			On_MoveStop( usn, pos1, dest, moveTime, true );
		}

		// in_battle defaults to false when absent.
		bool isInBattle = JsonDataExtension.TryValue( userData, "in_battle", false );
		
		if ( isInBattle )
		{
			otherPlayer.Actor.FieldBattle();
		}
	}

	public void AddFieldUser( fastJSON.JsonData data )
	{
		fastJSON.JsonData char_data = data.GetObject("plr");
		string usn = char_data.GetString("usn");

		// The local user's own entry is ignored.
		if ( UserAccount.USN == usn )
		{
			return;
		}

		StartCoroutine(LoadingOtherPlayer<FieldOtherPlayer>( char_data, other =>
		{
			(other as FieldOtherPlayer).ObjectId = char_data.GetInt("object_id");
			other.Actor.BattleObjectId = char_data.GetInt("object_id");

			other.Actor.Status.RANK = char_data.GetInt("rank_level");
			Label_Nickname.UpdateNickName( other.Actor );

			other.MoveType = (MovingTypes)char_data.GetInt("move_type");
			other.last_move_time = char_data.GetFloat("move_time");

			other.Pos1      = Utils.JsonToVector3( char_data.GetArray("pos" ) );
			other.Pos2      = Utils.JsonToVector3( char_data.GetArray("tpos") );

			(other as FieldOtherPlayer).IsWipeout = char_data.GetBool("is_wipeout");

			// With a map instance the player is spawned at once, with effect, tomb and arrow;
			// otherwise it waits in m_SpawnWaitOthers for Initilize.
			if ( RandomTile.ms_Instance != null )
			{
				SpawnFieldUser(other);

				other.Actor.PlaySpawnEffect( true, true );

				if ( (other as FieldOtherPlayer).IsWipeout )
				{
					other.Actor.SetActive( false );
					Tomb.CreateTomb( other.Actor, false );
				}

				if ( PartyGameManager.IsPartyGame )
				{
					PartyMemberArrow.Create( other.Actor );
				}
				else if ( FriendManager.isFollow(other.Actor) && FriendManager.isFollower(other.Actor) )
				{
					FriendsArrow.Create(other.Actor);
				}
			}
			else
			{
				m_SpawnWaitOthers.Add(other);
				other.Actor.SetActive( isShowOther );
			}
		}));		
	}

	/// <summary>
	/// Applies an entry's stored movement state, using the same rules as SetFieldPlayerPosition.
	/// </summary>
	void SpawnFieldUser( OtherPlayer op )
	{
		MovingTypes moveType = op.MoveType;
		float moveTime = op.last_move_time;
		Vector3 pos1 = op.Pos1;
		Vector3 dest = op.Pos2;

		if ( moveType == MovingTypes.MOVING_TARGET )
		{
			if ( op.last_move_time > 0.0f )
			{
				pos1 = ActorMoveController.CalcPlayerPosition(pos1, dest, moveTime, 5.0f);
			}
			pos1 = CActor.GetGroundY( pos1, 0.01f );

			On_MoveToTarget( op.usn, pos1, dest, moveTime );
		}
		else
		{
			On_MoveStop( op.usn, pos1, dest, moveTime, true );
		}
	}

	//player battle start
	public void OtherPlayerBattleStart(int player_object_id, int monster_object_id)
	{
		// An unknown object id is ignored. The monster id is stored even when the actor is
		// missing, but only an existing actor is handed to the dungeon scene.
		FieldOtherPlayer otherPlayer = FindFieldPlayer(player_object_id);
		if ( otherPlayer == null )
		{
			return;
		}
		otherPlayer.battleMonsterObjectId = monster_object_id;

		if ( otherPlayer.Actor != null )
		{
			DungeonScene.Instance.OtherUserBattleStart( otherPlayer.Actor, monster_object_id);
		}
	}

	public void OtherPlayerBattleEnd(string usn)
	{
		// A missing key or null entry ends here.
		if (!m_OtherPlayers.ContainsKey(usn) || m_OtherPlayers[usn] == null)
		{
			return;
		}

		FieldOtherPlayer otherPlayer = m_OtherPlayers[usn] as FieldOtherPlayer;
		// Zero clears the battle target set by OtherPlayerBattleStart.
		otherPlayer.battleMonsterObjectId = 0;
		otherPlayer.Actor.FieldStand();
	}

	public void Initilize()
	{
		// Spawns every queued field player. Arrows are added only inside a dungeon, and tombs for
		// wiped-out players only in a party game.
		for ( int i = 0; i < m_SpawnWaitOthers.Count; i++ )
		{
			OtherPlayer op = m_SpawnWaitOthers[i];
			SpawnFieldUser( op );

			if ( DungeonScene.Instance != null )
			{
				if ( PartyGameManager.IsPartyGame )
				{
					PartyMemberArrow.Create( op.Actor );
					if ( (op as FieldOtherPlayer).IsWipeout )
					{
						op.Actor.SetActive( false );
						Tomb.CreateTomb( op.Actor, false );
					}
				}
				else if ( FriendManager.isFollow(op.Actor) && FriendManager.isFollower(op.Actor) )
				{
					FriendsArrow.Create(op.Actor);
				}
			}
		}
		// Emptied after spawning, so a later call spawns nothing twice.
		m_SpawnWaitOthers.Clear();

		// Labels skipped during the loading scene are created here for every registered actor.
		StartCoroutine( CreateNameLabels() );
	}

	/// <summary>
	/// Creates ten labels per frame; with 25 actors that is 10, 10, then 5 over three frames.
	/// </summary>
	IEnumerator CreateNameLabels()
	{
		const int oneTermCount = 10;
		int count   = 0;

		Dictionary<string, OtherPlayer>.ValueCollection.Enumerator iter =  OtherPlayers.Values.GetEnumerator();
		while ( iter.MoveNext() )
		{ // actor = null 인 경우가 생기는데.
			OtherPlayer op = iter.Current;
			// Placeholders without an actor are skipped and do not count toward the ten.
			if ( op.Actor == null )
				continue;

			// label생성
			Label_Nickname.Create(op.Actor);

			++count;
			if ( count >= oneTermCount )
			{
				count = 0;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Rebuilds the dictionary from the given list, matching by object id. Matched entries keep
	/// their existing actors, and unmatched ones get new actors. Entries left in cur_list are
	/// removed from the dictionary and their actors and labels are destroyed.
	/// </summary>
	public void ReloadFieldPlayer( fastJSON.JsonData data )
	{
        // 필드에 캐릭터 복수 생성 버그로 인해 리스팅하고 업데이트하고 남은걸 플레이어 리프레시로 쓰는 흐름으로 수정
		List<FieldOtherPlayer> cur_list = new List<FieldOtherPlayer>();
        // Every current entry is moved to cur_list and the dictionary is emptied, so only players
        // in data are re-added.
        foreach (var op in m_OtherPlayers.Values)
        {
			cur_list.Add(op as FieldOtherPlayer);
        }
        m_OtherPlayers.Clear();

        foreach (fastJSON.JsonData aUser in data.ListData)
		{
            int object_id = aUser.GetInt("object_id");
			int rank = aUser.GetInt("rank_level");

			// Matching is by object id, not usn; a matched entry keeps its actor and its old usn
			// key.
			var prevOp = cur_list.Find(
					(fieldOp) => fieldOp.ObjectId == object_id
				);

			OtherPlayer op = null;

			if (prevOp == null)
			{
				op = new FieldOtherPlayer();
				op.Actor = CreatePlayer_battleServer(aUser);
				op.usn = op.Actor.Status.USN;
				(op as FieldOtherPlayer).ObjectId = object_id;
				op.Actor.BattleObjectId = object_id;

				// Only newly built actors get rank and a nickname refresh; matched entries keep
				// theirs.
				op.Actor.Status.RANK = rank;

				Label_Nickname.UpdateNickName(op.Actor);
			}
			else
			{
				op = prevOp;
				cur_list.Remove(prevOp);
			}

			m_OtherPlayers.Add(op.usn, op);
		}

		foreach (FieldOtherPlayer leftOp in cur_list)
		{
			// Entries without an actor are skipped; the rest lose their tomb and label before the
			// actor is destroyed.
			if (leftOp == null || leftOp.Actor == null)
				continue;

			if ( Tomb.Find(leftOp.Actor) != null )
			{
				Tomb.Remove( leftOp.Actor );
			}
			Label_Nickname.Remove( leftOp.Actor );
			Destroy( leftOp.Actor.gameObject );
		}
	}
}
