/*
 * Fills a quest-detail popup with the quest's objectives, recommended attribute, monsters,
 * rewards, field items, entry-item cost and current party, and starts the quest from it. Pop
 * builds the prefab and calls SetData, which fills each section in turn. SetCurrentTeamSlot runs
 * again whenever the party changes, either when the team-setting popup closes or through the
 * prev/next slide tweens, and each run decides whether the start button is enabled. OnClickStart
 * may first sync the party group to the server, ask for confirmation or play dialogue, then calls
 * the static StartQuest. StartQuest picks between a server-only quest flow and a dungeon load,
 * based on the quest flags and which scene is live.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using fastJSON;

public class PopQuestDetail : A2X_PopupBase
{
	//--------------------------------
	//	UI Elements 
	//--------------------------------
	public UILabel			m_lblTitle;			
	/// <summary>
	/// Width of the title label as the prefab has it, saved in Awake; SetTitle restores it before
	/// each clamp, because the previous call left the label in ResizeFreely mode at some other
	/// width.
	/// </summary>
	int 					m_DefaultWidth;
	
	public UILabel			m_lblAttrDesc;
	public UILabel			m_lblDesc;
	public UIGrid			m_gridMonster;
	public UIGrid			m_gridReward;
	public UIGrid			m_gridFieldItem;
		
	public UILabel			m_lblStartCondition;
	public UILabel			m_lblTeam;
	public UIGrid			m_gridTeam;
	public UILabel			m_lblBattlePoint;
	public SkillIcon		m_skillIcon;
	public UILabel			m_lblSkillName;
	public CharIcon[] 		m_teamIcons;
	public UISprite			m_sprCantQuest;
	public UILabel			m_lblCantEnterReason;

	public UILabel			m_lblCurMaterial;
	public UILabel			m_lblNeedMaterial;
	public UISprite 		m_sprNeedMaterial;
	
	public UIButton			m_btnStart;
	
	//--------------------------------
	//	Member Variables
	//--------------------------------
	QuestInfo				m_info;
	RecvQuestInfo			m_recvInfo;
	/// <summary>
	/// True while a team-swap slide is running; prev/next clicks are ignored until the second
	/// tween's callback clears it.
	/// </summary>
	bool isTweeining = false;
	
	//--------------------------------
	//	Static Function
	//--------------------------------
	static public PopQuestDetail Pop(QuestInfo info, RecvQuestInfo recvInfo)
	{
		// Creates the popup from its prefab path and fills it at once, so the caller gets back a
		// populated popup.
		PopQuestDetail a = A2X_UI_Base.AddUI<PopQuestDetail>("Prefabs/In_Asset/NGUI/Quest/PopQuestDetail",true);
		a.SetData(info, recvInfo);
		return a;
	}
	
	[ContextMenu("Test")]
	public virtual void Test()
	{
		test();
	}
	
	public void test()
	{
		// Adds ten blank material icons to each of the monster and reward grids, with no quest
		// data involved.
		GameObject asset = MaterialIcon.CreatePrefab((MaterialInfo)null);
		for(int i=0;i<10;i++)
		{	
			GameObject go = NGUITools.AddChild(m_gridMonster.gameObject, asset);
			MaterialIcon mi = go.GetComponent<MaterialIcon>();
			
			go = NGUITools.AddChild(m_gridReward.gameObject, asset);
			mi = go.GetComponent<MaterialIcon>();
		}
	}
	
	
	
	
	
	void Awake()
	{
		// Saves the width before any SetTitle call changes it.
		m_DefaultWidth = m_lblTitle.width;
	}
	
	void Start()
	{
		// Until the "FirstQuestTeamSet" tutorial is complete, one of two tutorials starts after
		// 0.4 s, with a wait indicator shown meanwhile. If an ally could still join the party, the
		// team-set tutorial starts and "FirstQuestStart" is marked complete; otherwise it is the
		// other way round.
		if( !TutorialManager.isCompleteEventTutorial("FirstQuestTeamSet") )
		{
			if( isCanAddMember() )
			{
				WaitPrgs.show( false, false );
				DelayedCall.delayCall( 0.4f, ()=>{
					WaitPrgs.hide();
					TutorialManager.TutorialStart( "FirstQuestTeamSet", true );
					TutorialManager.CompleteTutorial("FirstQuestStart");
				});
			}
			else
			{
				WaitPrgs.show( false, false );
				DelayedCall.delayCall( 0.4f, ()=>{
					WaitPrgs.hide();
					TutorialManager.TutorialStart( "FirstQuestStart", true );
					TutorialManager.CompleteTutorial("FirstQuestTeamSet");
				});
			}
			
		}
		
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		
		// When the active party group index differs from the account's group_num, the current
		// group is sent to the server so the server's group matches the one left selected; the
		// result code is not acted on.
		if (PlayerHeros.partyGroup.Index != PlayerHeros.Account.group_num) {
			PopMyInfoTeamSetting.SendCurGroupInfo (PlayerHeros.partyGroup, (rcode) => {
				if (rcode == 0) {
				}
			});
		}		
	}
	
	
	public void SetData(QuestInfo info, RecvQuestInfo recvInfo)
	{
		
		this.m_info = info;
		this.m_recvInfo = recvInfo;
		// Each of the three listed scene ids shows a recommended-attribute line (water, tree or
		// fire); any other scene hides the label.
		if( info.SceneId == "S_906" )
		{
			m_lblAttrDesc.text = LM.Tr("KEY_RecommendAttribute",LM.Tr("KEY_AttrWater"));
		}
		else if (info.SceneId == "S_905" )
		{
			m_lblAttrDesc.text = LM.Tr("KEY_RecommendAttribute",LM.Tr("KEY_AttrTree"));
		}
		else if (info.SceneId == "S_904" )
		{
			m_lblAttrDesc.text = LM.Tr("KEY_RecommendAttribute",LM.Tr("KEY_AttrFire"));
		}
		else
		{
			m_lblAttrDesc.gameObject.SetActive(false);
		}
		
		SetDesc();
		SetImgSection();
		SetStartCondition();
		
		SetBattleMonster();
		SetCurrentTeamSlot();
		
		// A quest with no entry item id hides both cost labels. Otherwise held and required counts
		// are shown, and a missing inventory entry counts as 0. Example: holding 2 with Amount 3
		// turns the held count red and greys out the start button.
		if(StringExtension.IsNullOrEmpty(info.EntryItem.Id))
		{		
			m_lblNeedMaterial.gameObject.SetActive(false);
			m_lblCurMaterial.gameObject.SetActive(false);
		}
		else		
		{
			MaterialInfo mi_info = MaterialData.GetData(info.EntryItem.Id);
			// The inventory item is cast to MaterialItem, so an entry item is expected to be a
			// material.
			MaterialItem matItem = (MaterialItem)PlayerInventory.GetItemByID(info.EntryItem.Id);
		
			m_lblNeedMaterial.gameObject.SetActive(true);
			m_lblCurMaterial.gameObject.SetActive(true);
			m_sprNeedMaterial.spriteName = mi_info.Icon;
		
			int curMatCount = 0;
		
			if(matItem!=null)
			{
				curMatCount = matItem.Count;
			}
		
			if(curMatCount < info.EntryItem.Amount)
			{
				m_lblCurMaterial.color = Color.red;
				UI_Utill.ButtonEnable(m_btnStart,false, Color.gray);
			}
		
			m_lblCurMaterial.text = curMatCount.ToString();
			m_lblNeedMaterial.text = LM.Tr("KEY_Comsume") +" "+ info.EntryItem.Amount;
		}

		
		// A quest never cleared (success_count 0) shows FirstRewards plus any Gold or Crystal
		// event clear rewards, each tagged with an "event" ribbon; event rewards of other types
		// are logged and not shown. A cleared quest shows its regular Rewards.
		if( recvInfo.success_count == 0 )
		{
			SetReward(m_info.FirstRewards);
			GameEventManager.QuestRewards qrew = GameEventManager.GetQuestClearReward( m_info.Id );
			if( qrew != null )
			{
				for( int i = 0; i < qrew.Rewards.Count; i++)
				{
					if( qrew.Rewards[i].Type == "Gold" ||qrew.Rewards[i].Type == "Crystal"  )
					{
						Transform parent = this.m_gridReward.transform;
						MaterialIcon mi = MaterialIcon.Create(null,parent);
						mi.SetData(qrew.Rewards[i].Type,qrew.Rewards[i].Amount);
						BaseIcon.AddRibbone(mi.gameObject,"event");
					}
					else
					{
						A2X.LogError( qrew.Rewards[i].Type );
					}
				}
			}
		}
		else
		{
			SetReward(m_info.Rewards);
		}
		
		SetFieldItem();
		
		// Announces that the popup is filled, after every grid has been populated.
		EventManager.dispatchEvent("PopQuestDetail SetData");
		
	}
	//--------------------------------
	//	Event Handler
	//--------------------------------
	
	
	
	public void OnClickStart()
	{
		A2X.Log("OnClickStart");

		// If the quest has a "List" dialogue, it opens one panel depth above this popup and the
		// quest starts when that popup is destroyed. The listener removes itself on its first
		// call, so the quest starts only once.
		Action goQuest = () =>{
			if(m_info.GetDialogue("List")!=null)
			{
				PopScenarioScript ps = PopScenarioScript.Pop(m_info, "List");
				UI_Utill.SetPanelDepthUp(this.gameObject , ps.gameObject,1);
				// The quest starts once its lines are closed.
				EventManager.addEventListener("PopScenarioScript destroy", (e) => { EventManager.removeEventListener(e); StartQuest(m_info); });
			}
			else
			{
				StartQuest(m_info);
			}
		};

		// For the quest already current, the party group is synced first only when it differs from
		// the account's, and a nonzero result aborts the start. For any other quest, a
		// confirmation box appears when allies could still be added; cancelling does nothing.
		if( QuestManager.m_curQuestInfo != null && QuestManager.m_curQuestInfo.Id == m_info.Id )
		{
			if (PlayerHeros.partyGroup.Index != PlayerHeros.Account.group_num) {
				PopMyInfoTeamSetting.SendCurGroupInfo (PlayerHeros.partyGroup, (rcode) => {
					if (rcode != 0 )  return;
					goQuest();
				});				
			} 
			else 
			{
				goQuest();
			}
		}
		else
		{
			if( isCanAddMember() )
			{
				PopTitleMsgBox.Pop( "",LM.Tr("KEY_CanAddAlly"),PopTitleMsgBox.MT_OK_CANCEL,(o)=>{
					goQuest();
				},(o)=>{
					
				});
			}
			else
			{
				goQuest();
			}
		}
	}
	
	/// <summary>
	/// Subtracts one from the party count and takes 4 minus that as free slots. With a free slot,
	/// it returns true as soon as one ally in the ally list is not in the party (GetIndex &lt; 0).
	/// Example: a party count of 3 leaves 2 free slots, yet the result is still false if every ally
	/// is already in the group.
	/// </summary>
	public static bool isCanAddMember( )
	{
		bool isCanAdd= false;
		
		int curMemberCount = PlayerHeros.partyGroup.GetPartyCount()-1;
		
		int emptyCount = 4 - curMemberCount ;
		
		if( emptyCount > 0 )
		{
			int remain = PlayerAllyCharacterList.AllyCharacterList.Count;
			for (int j = 0; j < PlayerAllyCharacterList.AllyCharacterList.Count; j++) 
			{
				if( PlayerHeros.partyGroup.GetIndex( PlayerAllyCharacterList.AllyCharacterList [j] ) < 0  )
				{
					isCanAdd = true;
					break;
				}
			}
		}
		return isCanAdd;
	}
	
	public static void StartQuest(QuestInfo info, Action On_Recv=null)
	{
		// Both drop caches are emptied before any branch, so a new run starts with no drops
		// carried over.
		PlayerInventory.CacheDropItemsToMail.Clear();
		PlayerInventory.CacheDropItems.Clear();
		
		int FLAG_QUEST_WITH_SERVER = 128;
		// Quests with flag bit 128 set go through web requests only. The start request stores the
		// last quest id, saves stats and records the received quest info, then the complete
		// request shows the result popup, with no dungeon scene loaded. Any nonzero rcode in this
		// chain stops it silently.
		if( (info.Flags & FLAG_QUEST_WITH_SERVER) != 0 )
		{
			ClientNet.webServer.REQ_QuestStart(info.Id, (rcode,data)=>
			{
				if( rcode != 0 ) return;
				
				ExtendPlayerPrefs.SetString("lastPlayQuestID",info.Id);
				QuestManager.SaveStat();

				JsonData qdata = (JsonData)data["quest"];
					
				RecvQuestInfo recv = QuestManager.SetSingleRecvQuestInfo(info.SceneId, qdata);
					
				QuestManager.m_curQuestInfo = info;
				QuestManager.m_progressQuestInfo = recv;
				
				if(recv != null && recv.is_new == true)
				{
					// The confirm result is not checked and is_new is cleared in its callback; the
					// complete request below is sent without waiting for it.
					ClientNet.webServer.REQ_QuestConfirm( info.Id,(rcode1,data1)=>
					{
						recv.is_new = false;
					});
				}
				
				ClientNet.webServer.REQ_QuestComplete(info.Id,(rcode2,data2)=>
				{
					if( rcode2 != 0 ) return;

					AnalyticsTJ.TrackEvent("QuestID", "Final", QuestManager.m_curQuestInfo.Id, 1);
					AnalyticsTJ.TrackEvent("FirstUser", "Quest", QuestManager.m_curQuestInfo.Id, 1);
					
					// Any earlier result popup is destroyed before the new one opens, and then the
					// detail popup closes.
					UI_Utill.Destroy<PopQuestResult>(false);
					
					PopQuestResult.Pop( data2);
					
					UI_Utill.Destroy<PopQuestDetail>(false);
						
					PopQuest uiPopAdventure = UI_Utill.GetComponentFromRoot<PopQuest>();
					// If the quest list is open, its data is cleared and it is refreshed.
					if( uiPopAdventure != null )
					{
						QuestManager.ClearAllData();
						uiPopAdventure.SetData(true);
					}
					
					if(On_Recv != null ) On_Recv.Invoke();
					
				});
				
			});
		}
		else if (DungeonScene.Instance != null )
		{
			// Inside a dungeon, scene cleanup has to finish (its callback) before
			// QuestManager.StartQuest runs. The continuous-battle branch cleans up without a
			// callback, and the lobby branch passes false to GoToDungeon. In every branch On_Recv
			// fires only after a zero rcode.
			DungeonScene.CleanDungeonScene(true,()=>
			{					
					QuestManager.StartQuest(info, (rcode, data)=>
					{
						if( rcode != 0 ) return;
					
						LobbyScene.GoToDungeon(info, true);
						if(On_Recv != null ) On_Recv.Invoke();
					});
			});
		}
		else if( ContinuousBattleScene.Instance != null )
		{
			ContinuousBattleScene.CleanDungeonScene();
			QuestManager.StartQuest(info, (rcode, data)=>
			{
				if( rcode != 0 ) return;
			
				LobbyScene.GoToDungeon(info, true);
				if(On_Recv != null ) On_Recv.Invoke();
			});
		}
		else
		{
			QuestManager.StartQuest(info, (rcode, data)=>
			{
				if( rcode != 0 ) return;
			
				LobbyScene.GoToDungeon(info, false);
				if(On_Recv != null ) On_Recv.Invoke();
			});
		}
	}
	
	
	public void OnClickTeamSetting()
	{
		A2X.Log("OnClickTeamSetting");
		
		PopMyInfoTeamSetting.Pop( this,m_info );
		
		// Refreshes the team slots when the team-setting popup closes; the listener removes itself
		// on its first call.
		EventManager.addEventListener("PopMyInfoTeamSetting destroy",(e) =>{
			EventManager.removeEventListener(e);
			SetCurrentTeamSlot();
		});
		
	}
	
	public void OnClickPrevTeam()
	{
		if( isTweeining ) return;
		
		// Wraps backwards: from party 1 the index becomes 0, which is replaced by MaxPartyGroup
		// (with a maximum of 5, 1 goes to 5).
		int nIndex = PlayerPartyManager.CurParty-1;
		if( nIndex <= 0 ) nIndex = PlayerPartyManager.MaxPartyGroup;
		
		isTweeining = true;
		Vector3 pos = m_gridTeam.transform.localPosition;
		Vector3 startPos = new Vector3( -800,pos.y,0) ;
		
		// Slides the grid out to x = -800 over 0.2 s, then switches the party and refreshes the
		// slots while it is off-screen. It slides back in from +800 to its original position,
		// plays the tab sound and clears isTweeining.
		UI_Tweener.TweenPos( m_gridTeam.gameObject, 0.2f, pos, startPos,
						()=>{
					
							Vector3 endPos = new Vector3( 800,pos.y,0) ;
							PlayerHeros.ChangePartyGroup(nIndex);
							SetCurrentTeamSlot();
							UI_Tweener.TweenPos( m_gridTeam.gameObject, 0.2f,endPos, pos,
								()=>{
								    AudioLive.PlayClip("UI_Tab");
									isTweeining = false;
								},UITweener.Method.EaseIn );
		},UITweener.Method.EaseIn );

		
	}
	
	public void OnClickNextTeam()
	{
		if( isTweeining ) return;
		
		int nIndex = PlayerPartyManager.CurParty+1;
		// Wraps forwards: past MaxPartyGroup the index goes back to 1. The slide below mirrors the
		// previous-team one.
		if( nIndex > PlayerPartyManager.MaxPartyGroup ) nIndex = 1;
		
		isTweeining = true;
		Vector3 pos = m_gridTeam.transform.localPosition;
		Vector3 startPos = new Vector3( 800,pos.y,0) ;
		
		UI_Tweener.TweenPos( m_gridTeam.gameObject, 0.2f, pos, startPos,
						()=>{
					
							Vector3 endPos = new Vector3( -800,pos.y,0) ;
							PlayerHeros.ChangePartyGroup(nIndex);
							SetCurrentTeamSlot();
							UI_Tweener.TweenPos( m_gridTeam.gameObject, 0.2f,endPos, pos,
								()=>{
								    AudioLive.PlayClip("UI_Tab");
									isTweeining = false;
								},UITweener.Method.EaseIn );
		},UITweener.Method.EaseIn );

		
	}
	
	//--------------------------------
	//	Member Functions
	//--------------------------------
	public void SetStartCondition()
	{
		// Lists each requirement line followed by a newline, and is left empty when the quest has
		// no requirement lines.
		m_lblStartCondition.text = "";
		if( m_info.RequireTeam != null && m_info.RequireTeam.Ment != null && m_info.RequireTeam.Ment.Count > 0 )
		{
			for( int i = 0 ; i < m_info.RequireTeam.Ment.Count ; i++ )
			{
				m_lblStartCondition.text += m_info.RequireTeam.Ment[i] + "\n";
			}
		}
	}
	
	public void SetDesc()
	{
		// Joins the non-empty objective descriptions with newlines, adding " x N" when the count
		// is above 1 (count 3 gives "... x 3"). A newline and the quest's Desc always follow, even
		// when no objective had text.
		SetTitle(m_info.OriginalName);
		
		m_lblDesc.text = "";
		for (int i = 0; i < m_info.Objectives.Count; i++)
		{
			if( string.IsNullOrEmpty( m_info.Objectives[i].Desc ) == false )
			{
				if( m_lblDesc.text.IsNullOrEmpty() )
				{
					m_lblDesc.text += m_info.Objectives[i].Desc;
				}
				else
				{
					m_lblDesc.text += "\n" + m_info.Objectives[i].Desc;
				}
				
				if( m_info.Objectives[i].Count > 1 )
				{
					m_lblDesc.text += " x " + m_info.Objectives[i].Count;
				}
			}
		}
		m_lblDesc.text += "\n" + m_info.Desc;
	}
	
	
	public void SetImgSection()
	{
		
		
	}
	
    /// <summary>
    /// Materials get a MaterialIcon by id and count, weapon, armor and accessory items get an
    /// EquipIcon with quality, and Gold, Crystal and AccountExp get a MaterialIcon keyed by type.
    /// Any other type or subtype is logged and skipped. Icons are appended to the reward grid,
    /// which is not cleared first.
    /// </summary>
    public void SetReward(List<RewardInfo> lst)
    {    
	    for( int i = 0; i < lst.Count; i++)
	    {
			BaseIcon bi = null;
		    if( lst[i].Type == "Item" )
			{
			    if( lst[i].SubType == "Material" )
			    {
				    MaterialIcon mIcon = MaterialIcon.CreateById(lst[i].Id,this.m_gridReward.transform);
					mIcon.m_useDefaultClickHandler = true;
				    mIcon.SetData(lst[i].Id,lst[i].Count);
					bi = mIcon;
			    }
			    else if( lst[i].SubType == "Weapon" || lst[i].SubType == "Armor" || lst[i].SubType == "Accessory" )
			    {
				    EquipIcon eIcon = EquipIcon.Create(this.m_gridReward.transform);
					eIcon.m_useDefaultClickHandler = true;
				    eIcon.SetData(lst[i].Id,lst[i].SubType,lst[i].Quality);
					bi = eIcon;
			    }
			    else
			    {
				    A2X.LogError(lst[i].SubType);
			    }
			}
			else if( lst[i].Type == "Gold" ||lst[i].Type == "Crystal" || lst[i].Type == "AccountExp" )
			{
					Transform parent = this.m_gridReward.transform;
				    MaterialIcon mi = MaterialIcon.Create(null,parent);
				    mi.m_useDefaultClickHandler = true;
				    mi.SetData(lst[i].Type,lst[i].Count);
					bi = mi;

			}
			else
			{
			    A2X.LogError(lst[i].Type);
			}
			
			if( bi != null )
			{
				((UIDragScrollView)bi.GetComponent<UIDragScrollView>()).enabled=true;
				// Each created icon gets drag-scrolling and a "quest" ribbon.
				BaseIcon.AddRibbone(bi.gameObject,"quest");
			}
	    }	

    }
    public void SetFieldItem()
    {
		
		// Adds one icon per field item of the quest's map group, with its count set to 0.
		MapInfo info = MapData.GetData(m_info.MapId);
		M_GroupInfo ginfo = info.GetGroupInfo(m_info.MapGroupId);
		
		
	    for( int i = 0; i < ginfo.FieldItemRewards.Count; i++)
	    {
		    MaterialIcon icon= MaterialIcon.CreateById(ginfo.FieldItemRewards[i].Id,this.m_gridFieldItem.transform);
		    icon.SetData(ginfo.FieldItemRewards[i].Id,0);
			icon.m_useDefaultClickHandler = true;
	    }
    }
	

	public void SetCurrentTeamSlot()
	{
		
		// Turns the party number into a letter: 1 gives 'A', 3 gives 'C'.
		char curPartyChar = (char)( (int)'A' +(PlayerPartyManager.CurParty- 1) );
		
		m_lblTeam.text = string.Format("{0}",curPartyChar);
		
		// Every icon is emptied first so no slot keeps an actor from the party shown before.
		// Member i then fills icon i, using the player directly and looking up other members in
		// the ally list by CHARID.
		for( int i = 0 ; i < m_teamIcons.Length; i++)
		{
			m_teamIcons[i].SetEmpty();
		}

		PartyGroup curParty = PlayerHeros.partyGroup;
		for( int i = 0 ; i < m_teamIcons.Length; i++ )
		{
			if( curParty.Members != null && curParty.Members[i] != null )
			{
				if( curParty.Members[i] == PlayerHeros.Player )
				{
					m_teamIcons[i].SetActor( PlayerHeros.Player);
				}
				else
				{
					CAlly ally = PlayerAllyCharacterList.Find(curParty.Members[i].Status.CHARID) ;
					m_teamIcons[i].SetActor( ally);
				}
			}
		}
		
		// Shows the name and icon of the current team skill.
		TeamSkill info = PlayerTeamSkillList.GetCurrentTeamSkill();
		TeamSkillInfo data = info.GetData();
		m_lblSkillName.text = info.GetLvInfo().Name;
		m_skillIcon.SetSkill(info);
		
		// The start button is re-enabled here only when the team qualifies and enough entry
		// items are held.
		if( RequireTeamInfo.isPlayableGroup(m_info.RequireTeam, curParty))
		{
			if( HasEntryItems() )
				UI_Utill.ButtonEnable(m_btnStart,true,new Color32(205,185,105,255));
			else
				UI_Utill.ButtonEnable(m_btnStart,false,Color.gray);
			// Hides the cannot-start overlay whenever the team qualifies, even if the button
			// stayed disabled for lack of entry items.
			m_sprCantQuest.gameObject.SetActive(false);
		}
		else
		{
			UI_Utill.ButtonEnable(m_btnStart,false,Color.gray);
			m_sprCantQuest.gameObject.SetActive(true);
			m_lblCantEnterReason.text = "";
			
			// The reasons shown are the quest's requirement lines, one per line.
			for(int i = 0 ; i< m_info.RequireTeam.Ment.Count ; i++ )
			{
				m_lblCantEnterReason.text += m_info.RequireTeam.Ment[i] + "\n";
			}
		}
		
		
	}

	/// <summary>
	/// True when the quest has no entry item. Otherwise it compares the held count, 0 if the item
	/// is missing, with Amount: Amount 1 with none held gives false.
	/// </summary>
	private bool HasEntryItems()
	{
		if(StringExtension.IsNullOrEmpty(m_info.EntryItem.Id)) return true;
		MaterialItem matItem = (MaterialItem)PlayerInventory.GetItemByID(m_info.EntryItem.Id);
		int curMatCount = matItem != null ? matItem.Count : 0;
		return curMatCount >= m_info.EntryItem.Amount;
	}

	/// <summary>
	/// Pairs a battle monster with its group's max level and grade, which serve as fallbacks when
	/// the monster's own Level or Grade is 0.
	/// </summary>
	class MonInfo
	{
		public M_BattleMonsterInfo mon;
		public int lv;
		public int grade;
		public MonInfo(M_BattleMonsterInfo _mon, int _lv, int _grade)
		{
			mon = _mon;
			lv = _lv;
			grade = _grade;
		}
	}
	
	/// <summary>
	/// Sort key: the monster's own Level when above 0, otherwise the group's max level.
	/// </summary>
	int MonsterSortFuction( MonInfo BattleMonster )
	{
		if( BattleMonster.mon.Level > 0 )
		{
			return BattleMonster.mon.Level;
		}
		return BattleMonster.lv;
	}
	
	private void SetBattleMonster()
	{
		// Challenge maps gather monsters from every group, each with that group's level and grade.
		// Other maps use only the quest's group and return early when it is missing.
		GameObject asset = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/MonIcon");
		
		MapInfo info = MapData.GetData(m_info.MapId);
		
		int lv = 0;
		int grade = 0;
		List<MonInfo> lst = new List<MonInfo>();
		if(info.BattleType == "Challenge")
		{
			for (int i = 0; i < info.Groups.Count; i++)
			{
				lv = info.Groups[i].MonsterMaxLv;
				grade = info.Groups[i].Grade;
				for (int j = 0; j < info.Groups[i].Monsters.Count; j++)
				{
					for (int k = 0; k < info.Groups[i].Monsters[j].BattleMonsters.Count; k++)
					{
						M_BattleMonsterInfo monInfo = info.Groups[i].Monsters[j].BattleMonsters[k];
						// Duplicates by Id are dropped, keeping the first occurrence, so a
						// repeated monster keeps the fallback level and grade of the first group
						// it appeared in.
						if (lst.Find(im => im.mon.Id == monInfo.Id) == null)
						{
							lst.Add(new MonInfo(monInfo, lv, grade));
						}
					}
				}
			}
		}
		else
		{
			M_GroupInfo ginfo = MapData.GetGroupInfo(m_info.MapId,m_info.MapGroupId);
			
			if( ginfo == null )
			{
				return;
			}
			
			lv = ginfo.MonsterMaxLv;
			grade = ginfo.Grade;
	   		for( int i = 0 ; i < ginfo.Monsters.Count ; i ++ )
			{
				for( int j = 0 ; j < ginfo.Monsters[i].BattleMonsters.Count ; j ++ )
				{
					M_BattleMonsterInfo monInfo = ginfo.Monsters[i].BattleMonsters[j];
					if( lst.Find(im => im.mon.Id == monInfo.Id) == null)
					{
						lst.Add(new MonInfo(monInfo, lv, grade) );
					}
				}
			}
		}

		
		// Highest levels come first; OrderByDescending is stable, so equal keys keep the order
		// they were gathered in.
		lst = lst.OrderByDescending<MonInfo,int>(a => MonsterSortFuction(a)).ToList();
		
		for( int i = 0 ; i < lst.Count ; i++)
		{	
			GameObject go = NGUITools.AddChild(m_gridMonster.gameObject, asset);
			((UIDragScrollView)go.GetComponent<UIDragScrollView>()).enabled=true;
			
			MonIcon monIcon = go.GetComponent<MonIcon>();
			monIcon.SetMonster(lst[i].mon.Id);
		
			// Grade and level each fall back to the group's values when the monster's own value is
			// not above 0.
			if( lst[i].mon.Grade > 0 )
			{
				monIcon.SetGradeStar(lst[i].mon.Grade);			
			}
			else
			{
				monIcon.SetGradeStar(lst[i].grade);
			}
		
			if( lst[i].mon.Level > 0 )
			{
				monIcon.SetLevel(lst[i].mon.Level);
			}
			else
			{
				monIcon.SetLevel(lst[i].lv);
			}

		}
		
		
		
	}
	private void SetDropItrem()
	{
		// Builds one icon per field item of the quest's map group with count 1, and returns
		// without doing anything when the group is not found.
		M_GroupInfo ginfo = MapData.GetGroupInfo(m_info.MapId,m_info.MapGroupId);
		if( ginfo == null )
		{
			return;
		}
	    for( int i = 0; i < ginfo.FieldItemRewards.Count; i++)
	    {
		    GameObject obj = MaterialIcon.CreatePrefab(ginfo.FieldItemRewards[i].Id);
		    MaterialIcon icon = obj.GetComponent<MaterialIcon>();
		    icon.SetData(ginfo.FieldItemRewards[i].Id,1);
	    }
	}
	
	private void SetTitle(string title)
	{
		// First clamps the title at the default width with an ellipsis to get the shortened
		// processedText. It then switches to ResizeFreely and sets that text, so the label fits
		// the shortened title; a title too long for the width ends in an ellipsis and the label
		// shrinks to it.
		m_lblTitle.overflowMethod = UILabel.Overflow.ClampContent;
		m_lblTitle.overflowEllipsis = true;
		m_lblTitle.width = m_DefaultWidth;
		
		m_lblTitle.text = title;

		string prcTitle = m_lblTitle.processedText;
		m_lblTitle.overflowMethod = UILabel.Overflow.ResizeFreely;
		
		m_lblTitle.text = prcTitle;
	}	
	
}
