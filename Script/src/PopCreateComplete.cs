/*
 * Final creation popup. SetData shows summary icons for gender, hair style, hair colour, face and
 * body colour. OnClickComplete creates the character on the server: when the login code is 1100 it
 * first creates an account with a random placeholder name, and when it is 1200 it goes straight to
 * character creation. Character creation chains create, then login, then player initialisation; a
 * nonzero code at any step is logged and stops the chain. Afterwards it either saves the tutorial
 * as complete and loads the Lobby, or hides the player, dispatches "CharCreated" and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fastJSON;

public class PopCreateComplete : A2X_PopupBase {
	public List<StyleIcon> m_itmList;

	#region STATIC_FUNCTION
	public static void Pop()
	{
		PopCreateComplete pop = AddUI<PopCreateComplete>("Prefabs/In_Asset/NGUI/CreateHero/PopCreateComplete");
		pop.SetData();
	}
	#endregion
	
	public void OnClickComplete()
	{
		// Tutorial debug mode dispatches the created event without any server calls.
		if( TutorialManager._isDebug == true ){
			EventManager.dispatchEvent("CharCreated", null);
			return;
		}

		Action<HeroInfo> CharCreate = delegate (HeroInfo hInfo) {
			ClientNet.webServer.REQ_CharacterCreate(	hInfo.Id, CreateScene.CreateActor.Feature, 
			                                         delegate(int rcode1, JsonData data1) {
				if(rcode1 != 0) {
                    A2X.LogError("failed!! REQ_CharacterCreate");
					A2X.LogError("Nickname : " + CreateScene.CreateActor.Status.NAME);
					return;
				}

				AnalyticsTJ.TrackEvent("FirstUser", "Tutorial", "Make", 1);

				// 로그인후 데이터 
				ClientNet.webServer.REQ_CharacterLogin( 
				                                       delegate(int rcode3, JsonData data3) {
					if(rcode3 != 0) {
						A2X.LogError("failed!! REQ_CharacterLogin");
						return;
					}

					AudioLive.PlayClip("UI_Intro");
	
					PlayerHeros.InitializePlayer( data3, delegate() {

						PlayerHeros.Account.OptionClear();

						ExtendPlayerPrefs.DeleteKey("AttendEventPopDate");

						if( TutorialManager.IsTutorialSkip ){
							MonoSingleton<TutorialManager>.instance.SaveTutorial(0, "MainTutorialComplete");
							AutoFade.LoadLevelWithLoadingScene( "Lobby", 0.0f, 1.0f, 0.0f, Color.black);
						}else{
							// The player name is replaced with a placeholder before the tutorial
							// continues.
							PlayerHeros.Player.Status.NAME = "???";

							PlayerHeros.Player.SetActive (false);
							EventManager.dispatchEvent("CharCreated", null);
							OnClosePopup();
						}
					});
				});
			});
		};
	
		// Any login code other than 1100 or 1200 does nothing.
		if( LoginScene.CharacterLoginRcode == 1100 ) {
			ClientNet.webServer.REQ_AccountCreate("???_" + UI_Utill.RandomString(6), true, delegate(int rcode0, JsonData data0) {
				// error : 103
				if(rcode0 == 103) {
					return;
				}

				if(rcode0 == 203) {					
					PopTitleMsgBox kPop = PopTitleMsgBox.Pop("",
					                                         LocalizeManager.Translate("KEY_UsedNameError"),
					                                         PopTitleMsgBox.MT_OK );
					return;
				}

				if(rcode0 != 0) return;

				// Looks up the hero id from the actor's class and gender before creating the
				// character.
				CreateCharData.HeroInfo hInfo = CreateCharData.GetClassData(CreateScene.CreateActor.Status.CLASS, CreateScene.CreateActor.Feature.Gender );
				HeroInfo data = GameData_EX<HeroData, HeroInfo>.GetData( hInfo.Id );

				if( PlayerHeros.Player != null )
				{
					PlayerHeros.Player.SetActive(false);
				}

				CharCreate(data);
			});
		}
		else if( LoginScene.CharacterLoginRcode == 1200 ) {
			CreateCharData.HeroInfo hInfo = CreateCharData.GetClassData(CreateScene.CreateActor.Status.CLASS, CreateScene.CreateActor.Feature.Gender );
			HeroInfo data = GameData_EX<HeroData, HeroInfo>.GetData( hInfo.Id );

			if( PlayerHeros.Player != null )
			{
				PlayerHeros.Player.SetActive(false);
			}

			CharCreate(data);
		}
	}
	
	public void SetData()
	{
		CFeature feature = CreateScene.CreateActor.Feature;
		
		if( feature.Gender == "Man" ){
			// The first icon shows the chosen gender.
			UI_Utill.setTexture( m_itmList[0].m_BaseSprite, "Create_Atlas", 
			                    "btn_man_on", true);
		}
		else{
			UI_Utill.setTexture( m_itmList[0].m_BaseSprite, "Create_Atlas", 
			                    "btn_woman_on", true);
		}
		
		// Lowercased style name plus the actor's gender postfix, the reverse of the suffix
		// stripping done on the appearance page.
		m_itmList[1].m_BaseSprite.spriteName = feature.HairStyle.ToLower() + CreateScene.CreateActor.GetGenderPostFix();
		m_itmList[2].m_BaseSprite.spriteName = feature.HairColorId;
		
		m_itmList[3].m_BaseSprite.spriteName = feature.FaceType.ToLower()  + CreateScene.CreateActor.GetGenderPostFix();
		
		m_itmList[4].m_BaseSprite.spriteName = feature.BodyColorId;
	}
}
