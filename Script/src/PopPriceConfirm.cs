/*
 * Shows a simple confirmation popup with a message, an optional price line and one OK button that
 * runs a caller-supplied action. Pop loads the prefab, fills it through SetData and raises its
 * panel depth above the given owner, or above the GUI root when no owner is passed. Callers may
 * then call SetPrice or SetOkButtonLabel on the returned instance to change the price line or the
 * button caption.
 */
using System;
using UnityEngine;

public class PopPriceConfirm : A2X_PopupBase
{
	/// <summary>
	/// Set by SetData and invoked at most once per OK press; may stay null.
	/// </summary>
	System.Action _okFunc = null;
	
	public UILabel _msg;
	public UILabel _priceTitle;
	public UILabel _price;
	public UISprite _sprPriceType;
	
	public UIButton     _btnOk;
	
	
	public static PopPriceConfirm Pop(MonoBehaviour under, string text, System.Action On_Ok)
	{
		PopPriceConfirm _ui = AddUI<PopPriceConfirm>("Prefabs/In_Asset/NGUI/Lobby/PopPriceConfirm");
		_ui.SetData(text, On_Ok);
		
		if (under != null)
		{
			// Depth is raised one step above the owner so the popup draws on top of it.
			UI_Utill.SetPanelDepthUp(under.gameObject, _ui.gameObject, 1);
		}
		else
		{
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, _ui.gameObject, 1);
		}
		
		return _ui;
	}
	
	void Awake()
	{
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	
	public void Close()
	{
		NGUITools.Destroy(gameObject);
	}
	
	public void SetData(string text, System.Action On_Ok)
	{
		_msg.text = text;
		
		// Only the x coordinate is zeroed, which centres the single OK button horizontally and
		// keeps its y and z.
		Vector3 _tPos = _btnOk.gameObject.transform.localPosition;
		_tPos.x = 0;
		_btnOk.gameObject.transform.localPosition = _tPos;
		
		_okFunc = On_Ok;
	}
	
	public void OnOK()
	{		
		// Close is requested before the callback runs; a null callback is skipped.
		Close();
		
		if (_okFunc != null)
			_okFunc();
	}
	
	public void SetOkButtonLabel(string text)
	{
		UILabel label = UI_Utill.GetComponentRecursively<UILabel>(_btnOk.gameObject);
		label.text = text;
	}
	
	public void SetPrice(string priceTitle, int price, string priceType)
	{
		_priceTitle.text = priceTitle;
		_price.text = price.ToString();
		
		// Matching ignores case, so "Gold" and "GOLD" both pick the gold icon; any other type
		// leaves the sprite name as it was.
		if (priceType.ToLower() == "crystal")
		{
			_sprPriceType.spriteName = "icon_crystal";
		}
		else if (priceType.ToLower() == "gold")
		{
			_sprPriceType.spriteName = "icon_gold";
		}
		else if (priceType.ToLower() == "friend")
		{
			_sprPriceType.spriteName = "icon_friendcoin";
		}
	}
}
