/*
 * A pick-a-piece reward popup. SetData shows the product rewards on the pieces, then shuffles the
 * id list. A pick sends the chosen product to BattleManager, whose callback reveals the piece and
 * either opens the get panel or, after the third pick, shows the final buttons. ShowGetDesc and
 * goBack switch from the get panel back to the select panel, and retry reopens selection when the
 * player has enough crystals.
 */
using UnityEngine;
using fastJSON;
using System.Collections.Generic;

public class PopHelpResult : A2X_PopupBase
{
	public GameObject SelectPanel;
	public GameObject GetPanel;
	public GameObject uiTextSelectOne;
	public GameObject uiBtnGroup;

	public UIButton[]	m_Selectable;

	JsonData m_HelpResutData = new JsonData();
	UILabel uiTextGetMessage;

	public List< MaterialIconPiece >	m_Pieces;

	int TryCount = 0;
	bool bCanFastClose = false;

	public static PopHelpResult Pop( JsonData data )
	{
		GameObject go = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/Help/PopHelpResult", true);
		PopHelpResult scp = go.GetComponent<PopHelpResult>();
		scp.SetData( data );
		return scp;
	}

	void Awake()
	{
		uiTextSelectOne.SetActive(false);
		uiBtnGroup.SetActive(false);
		uiTextGetMessage = GetPanel.transform.Find("Label").GetComponent<UILabel>();
		uiTextGetMessage.gameObject.SetActive(false);
		Selectable(false);
	}

	public void SetData( JsonData data )
	{
		int i = 0;
		// Each piece reads the next id in order, so the array needs at least as many entries as
		// m_Pieces.
		JsonData product_ids = data.GetArray("product_ids");
		foreach( MaterialIconPiece piece in m_Pieces )
		{
			MaterialInfo mat_info = GetMaterialInfoFromProductID( product_ids[i++] as string);
			piece.SetData( mat_info, 0);
		}

		// Because the shuffle comes after the pieces are filled, the slot a player picks maps to a
		// shuffled id, not to the piece shown there before.
		product_ids.ListData.Shuffle(0);

		m_HelpResutData = product_ids;
	}

	MaterialInfo GetMaterialInfoFromProductID( string product_id )
	{
		ProductInfo pi = GameData_EX<ProductData,ProductInfo>.GetData( product_id );
		if( pi == null )
		{
			A2X.LogError("ProductData : "+product_id);
			return null;
		}

		string strMatID = pi.Items[0].Id;
		return GameData_EX<MaterialData,MaterialInfo>.GetData( strMatID );
	}

	void Selectable( bool bActive )
	{
		foreach( UIButton btn in m_Selectable )
		{
			// Inactive buttons are left untouched; for active ones, the button and its sibling
			// peice_select marker are toggled together.
			if( btn.gameObject.activeSelf )
			{
				btn.enabled = bActive;
				Transform ball = btn.transform.parent.Find("peice_select");
				ball.gameObject.SetActive(bActive);
			}
		}
	}

	public void WaitSelect()
	{
		uiTextSelectOne.SetActive(true);
		Selectable(true);
	}

	public void SelectOne( GameObject goSelect )
	{
		Transform tr = goSelect.transform.Find("MaterialIconPiece");
		UIButton btn = tr.GetComponent<UIButton>();
		btn.enabled = false;
	
		Selectable(false);

		// The picked object's name is a 1-based slot number, so a slot named "3" reads
		// m_HelpResutData[2].
		int idx = int.Parse( goSelect.name );

		string product_id = m_HelpResutData[idx-1] as string;

		// recv
		BattleManager.instance.OnSelectHelperGacha(product_id, ()=>{

			tr.localRotation = Quaternion.identity;
			goSelect.transform.Find("peice_back").gameObject.SetActive(false);
			uiTextSelectOne.SetActive(false);

			MaterialIconPiece getPiece = this.GetPanel.GetComponentInChildren<MaterialIconPiece>();
			MaterialIconPiece selectPiece = tr.GetComponent<MaterialIconPiece>();

			MaterialInfo mat_info = GetMaterialInfoFromProductID( product_id );
			getPiece.SetData( mat_info, 0);
			selectPiece.SetData( mat_info, 0);

			AudioLive.PlayClip("C_Drop_Gem",true);

			// TryCount counts finished picks. Picks one and two raise it to 1 and 2 and open the
			// get panel; the third pick shows the button group with BtnAgain hidden.
			if( TryCount == 2 )
			{
				uiBtnGroup.SetActive(true);
				uiBtnGroup.transform.Find("BtnAgain").gameObject.SetActive(false);
			}
			else
			{
				SelectPanel.SetActive(false);
				GetPanel.SetActive(true);
		
				TweenScale to = this.GetPanel.GetComponentInChildren<TweenScale>();
				to.ResetToBeginning();
				to.PlayForward(false);
	
				TryCount++;
			}
		});
	}

	public void ShowGetDesc()
	{
		bCanFastClose = true;
		uiTextGetMessage.gameObject.SetActive(true);
		// goBack runs 2.2 seconds later unless CloseGetWindow cancels it first.
		Invoke("goBack", 2.2f);
	}

	void goBack()
	{
		bCanFastClose = false;
		uiTextGetMessage.gameObject.SetActive(false);
		uiBtnGroup.SetActive(true);
		GetPanel.SetActive(false);
		SelectPanel.SetActive(true);
	}

	public void OnBtnClose()
	{
		base.OnClosePopup();
	}

	public void OnBtnRetry()
	{
		// Retry needs at least 5 crystals; below that a message box appears and selection stays
		// locked.
		if( PlayerHeros.Crystal < 5 ) 
		{
			PopTitleMsgBox.Pop("", LocalizeManager.Translate("KEY_NotEnoughCrystal"), "MT_OK" );
			return;
		}

		uiBtnGroup.SetActive(false);
		WaitSelect();
	}

	public void CloseGetWindow()
	{
		if( GetPanel.activeSelf && bCanFastClose )
		{
			// Cancelling first keeps goBack from running a second time when the timer fires.
			CancelInvoke("goBack");
			goBack();
		}
	}

	public void OnSound1()
	{
		AudioLive.PlayClip( "U_Popup_Mix_20", true);
	}

	public void OnSound2()
	{
		AudioLive.PlayClip( "U_Popup_Mix_30", true);
	}
}
