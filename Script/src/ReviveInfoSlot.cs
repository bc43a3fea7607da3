/*
 * One revive list row for an ally. SetData grays out a dead ally and shows a price and a revive
 * button; a living ally gets a revive-complete label instead. OnClickRevive checks crystals and
 * registers a one-shot listener for this ally's revive event. It then asks for confirmation before
 * sending the revive request, and the listener plays an effect and redraws the row when the event
 * arrives.
 */
using UnityEngine;
using fastJSON;

public class ReviveInfoSlot : MonoBehaviour
{	
	public GameObject m_infoRoot;
	public CharIcon m_charIcon;
	public UILabel m_lblPrice;
	public UILabel m_lblReviveComplete;
	public UIButton m_btnRevive;
	public GameObject m_effectTemplate;
	CAlly m_ally;

	public CAlly Ally { get { return m_ally;} }
	
	void Awake()
	{
	}

	virtual public void SetData(CAlly ally)
	{
		m_ally = ally;


		if( m_infoRoot )
		{
			m_infoRoot.SetActive(true);
		}

		m_charIcon.SetActor( m_ally );
		m_charIcon.m_LevelLabel.text = m_ally.Status.LV.ToString();

		bool bDie = false;
		// The local player counts as dead when its HP reaches 0; every other ally uses its IsDie
		// status.
		if( PlayerHeros.Player == m_ally )
		{
			if( PlayerHeros.Player.Stats.HP == 0 )
			{
				bDie = true;
			}
			else
			{
				bDie = false;
			}
		}
		else
		{
			bDie = m_ally.Status.IsDie;
		}

		if( bDie )
		{
			UI_Utill.SetGrayScale(m_charIcon.gameObject, true);
			m_lblReviveComplete.gameObject.SetActive(false);
			m_btnRevive.gameObject.SetActive(true);
			m_lblPrice.gameObject.SetActive(true);
			m_lblPrice.text = "×" + GameVarData.REVIVE_CRYSTAL_CHARGE.ToString();
		}
		else
		{
			UI_Utill.SetGrayScale(m_charIcon.gameObject, false);
			m_lblReviveComplete.gameObject.SetActive(true);
			m_btnRevive.gameObject.SetActive(false);
			m_lblPrice.gameObject.SetActive(false);
		}

	}

	public void OnClickRevive()
	{
		// With too few crystals, the message box's callback opens the crystal shop under the
		// enclosing UI, and no request is sent.
		if( PlayerHeros.Crystal < GameVarData.REVIVE_CRYSTAL_CHARGE )
		{
			string ttl = LocalizeManager.Translate("KEY_NotEnoughRevivePriceTitle");
			string msg = LocalizeManager.Translate("KEY_NotEnoughRevivePriceMsg");
			PopTitleMsgBox.Pop( ttl, msg, PopTitleMsgBox.MT_OK_CANCEL, delegate(object obj) 
			{
				PopSimpleCrystalShop.Create( this.GetComponentToParent<A2X_UI_Base>().gameObject );
			});
			return;
		}

		// The listener is keyed by this ally's BattleObjectId and removes itself on the first
		// matching event, so each registration reacts to one revive.
		EventManager.addEventListener( "ZSP_REVIVE_EVENT " + this.m_ally.BattleObjectId, delegate( ZEvent e) 
		{ 
			EventManager.removeEventListener(e);

			// gui effect
			GameObject go = NGUITools.AddChild( this.gameObject, this.m_effectTemplate );
			go.SetActive(true);

			SetData( m_ally );

		}, this );

		PopPriceConfirm pop = PopPriceConfirm.Pop(this.GetComponentToParent<A2X_UI_Base>(), LM.Tr("KEY_ReviveConfirm"), delegate() 
		{
			ClientNet.webSocket.REQ_Revive( this.Ally.BattleObjectId, delegate(int rcode, JsonData ret)
			{
				if( 0 != rcode ) 
				{
					if( ret.ContainsKey("err_text") )
						popSmallNotice.Pop( ret.GetString("err_text"), 2f, false, false);
					else
						popSmallNotice.Pop( "부활실패 - " + rcode, 2f, false, false);
				}
				
				// Tracking runs after the error check for every response, including one with a
				// nonzero rcode.
				AnalyticsTJ.TrackEvent("CyrtalUse", "RevivalSingle", null, GameVarData.REVIVE_CRYSTAL_CHARGE );
			});
		});
		pop.SetOkButtonLabel( LM.Tr("KEY_Revive"));
		pop.SetPrice( LM.Tr("KEY_ReviveCost")+":", GameVarData.REVIVE_CRYSTAL_CHARGE, "Crystal" );
	}
}
