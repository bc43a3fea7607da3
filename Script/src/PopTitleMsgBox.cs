/*
 * Builds a titled message box with OK, OK-and-cancel or no buttons. Pop and PopScroll load a
 * prefab, lay it out and store callbacks through SetData, suffix the object name from a static
 * counter, keep transfer data for the callbacks, and raise the panel depth. OnClose and
 * OnClosePopup choose OK or cancel handling by the stored type. The handlers close the popup
 * first, then pass the transfer data to their callback.
 */
using UnityEngine;

public class PopTitleMsgBox : A2X_PopupBase
{
	/// <summary>
	/// Shared by all instances and only ever incremented, so popups get name suffixes 0, 1, 2 and
	/// so on, in creation order.
	/// </summary>
	private static int 		_nIndex 		= 0;

	private System.Action<object> 	_okFunc 		= null;
	private System.Action<object> 	_cancelFunc 	= null;

	public UILabel		_title;
	public UILabel		_msg;
	public UIWidget		_btnWidget;
	public UIButton		_btnClose;
	public UIButton		_btnOk;
	public UIButton		_btnCancel;
	public GameObject	_dimmed;

	/// <summary>
	/// Set by ShowCloseButn(false). Once set, clicks on the dimmed background are ignored, and
	/// nothing resets it.
	/// </summary>
	private bool		isDisableDimmedClick;
	private object		_transferData;
	private string		_type;

	public bool			isCloseOnOk		= true;

	public static string MT_OK				= "MT_OK";				// ok 버튼만
	public static string MT_OK_CANCEL		= "MT_OK_CANCEL";		// ok, cancel 버튼 둘다
	public static string MT_NO_BTN			= "MT_NO_BTN";			// 버튼 없음

	public static void DebugPop(string title, string text)
	{
		// With logging on, the text is shown in a popup with the current call stack appended.
		// Otherwise only an error is logged.
		if(A2X.isLog())
		{
			string debugText	= text + "\n" + UI_Utill.GetCallStack();
			PopTitleMsgBox pop	= Pop(title, debugText, "MT_OK", null, null, null);
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
		}
		else
		{
			A2X.LogError(title + " " + text);
		}
	}

	public static PopTitleMsgBox Pop(string title, string text, string type = "MT_OK", System.Action<object> On_Ok = null, System.Action<object> On_Cancel = null, object transferdata = null)
	{
		return Pop(NGUIScene.guiRoot.GetComponent<UIRoot>(), title, text, type, On_Ok, On_Cancel, transferdata);
	}

	public static PopTitleMsgBox Pop(MonoBehaviour under, string title, string text, string type = "MT_OK", System.Action<object> On_Ok = null, System.Action<object> On_Cancel = null, object transferdata = null)
	{
		PopTitleMsgBox pop = A2X_UI_Base.AddUIFromResource<PopTitleMsgBox>("Prefabs/UI_Rsc/PopTitleMsgBox", true);

		pop.SetData(title, text, type, On_Ok, On_Cancel);
		pop.gameObject.name		= pop.gameObject.name + _nIndex.ToString();
		pop._transferData		= transferdata;
		_nIndex++;

		if(under != null)
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject);
		}
		else
		{
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
		}

		return pop;
	}

	public static PopTitleMsgBox PopScroll(MonoBehaviour under, string title, string text, string type = "MT_OK", System.Action<object> On_Ok = null, System.Action<object> On_Cancel = null, object transferdata = null)
	{
		PopTitleMsgBox pop = A2X_UI_Base.AddUIFromResource<PopTitleMsgBox>("Prefabs/UI_Rsc/PopScrollMsgBox", true);

		pop.SetData(title, text, type, On_Ok, On_Cancel);
		pop.gameObject.name		= pop.gameObject.name + _nIndex.ToString();
		pop._transferData		= transferdata;
		_nIndex++;

		if(under != null)
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject);
		}
		else
		{
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
		}

		return pop;
	}

	void Awake()
	{
		_btnWidget.gameObject.SetActive(true);
	}

	void Start()
	{
		EventManager.dispatchEvent("PopTitleMsgBox start", null);
	}

	public override void OnClickDimmed(GameObject kBtn)
	{
		if(isDisableDimmedClick)
			return;

		if(m_goDimmed)
		{
			OnClose();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Close()
	{
		if(gameObject != null)
		{
			PopupAnimation.ClosePopup(gameObject);
		}
	}

	public void ShowCloseButn(bool isShow)
	{
		if(isShow)
		{
			_btnClose.gameObject.SetActive(true);
		}
		else
		{
			_btnClose.gameObject.SetActive(false);
			isDisableDimmedClick = true;
		}
	}

	// 타입에 따라 버튼을 세팅할 때 쓰임
	public void SetData(string title, string text, string type = "MT_OK", System.Action<object> On_Ok = null, System.Action<object> On_Cancel = null)
	{
		// Turns the two-character sequence backslash-n into a real line break, so that texts
		// stored with escaped newlines show as several lines.
		text			= text.Replace("\\n", "\n");
		_type			= type;
		_title.text		= title;
		_msg.text		= text;

		// MT_OK centers the OK button horizontally and hides cancel. MT_NO_BTN centers the message
		// vertically, hides both buttons and the dimmed backdrop, and plays a TweenAlpha if one is
		// present. Any other type keeps the prefab layout.
		if(type == "MT_OK")
		{
			Vector3 pos = _btnOk.gameObject.transform.localPosition;
			pos.x = 0;
			_btnOk.gameObject.transform.localPosition = pos;

			_btnCancel.gameObject.SetActive(false);
		}
		else if(type == "MT_NO_BTN")
		{
			Vector3 msgPos = _msg.gameObject.transform.localPosition;
			msgPos.y = 0;
			_msg.gameObject.transform.localPosition = msgPos;

			_btnOk.gameObject.SetActive(false);
			_btnCancel.gameObject.SetActive(false);
			_dimmed.SetActive(false);

			TweenAlpha tween = GetComponent<TweenAlpha>();
			if(tween != null)
			{
				tween.enabled = true;
				tween.PlayForward(false);
			}
		}

		// Callbacks are replaced only by non-null values, so a later SetData with null keeps the
		// earlier ones.
		if(On_Ok != null)
		{
			_okFunc		= On_Ok;
		}

		if(On_Cancel != null)
		{
			_cancelFunc	= On_Cancel;
		}
	}

	public GameObject AttachWidgetToMsg(GameObject go, bool clone)
	{
		GameObject child = null;

		// With clone set, a copy of go is created under the message. Otherwise go itself is moved
		// there, with its transform reset and its layer matched to the message.
		if(clone)
		{
			child = NGUITools.AddChild(_msg.gameObject, go);
		}
		else
		{
			child = go;
			child.transform.parent			= _msg.transform;
			child.transform.localPosition	= Vector3.zero;
			child.transform.localRotation	= Quaternion.identity;
			child.transform.localScale		= Vector3.one;
			go.layer						= _msg.gameObject.layer;
		}

		// The widget is anchored 10 units below the bottom of the label, and three line breaks are
		// appended so that the label leaves room for it.
		UI_Utill.AttachWidgetToLabel(_msg, child.GetComponent<UIWidget>(), "bottom", 10);
		_msg.text += "\n\n\n";

		return child;
	}

	// ok버튼 클릭
	public void OnOK()
	{
		// With isCloseOnOk false, the popup stays open and only the callback runs.
		if(isCloseOnOk)
		{
			Close();
		}

		if(_okFunc != null)
		{
			_okFunc(_transferData);
		}
	}

	// cancel 버튼 클릭
	public void OnCancel()
	{
		Close();

		if(_cancelFunc != null)
		{
			_cancelFunc(_transferData);
		}
	}

	public void OnClose()
	{
		// MT_OK acts like OK and MT_OK_CANCEL acts like cancel, so their callbacks still fire.
		// Other types just close.
		if(_type == MT_OK)
		{
			OnOK();
		}
		else if(_type == MT_OK_CANCEL)
		{
			OnCancel();
		}
		else
		{
			Close();
		}
	}

	public void OnTweenEnd()
	{
		Close();

		if(_okFunc != null)
		{
			_okFunc(_transferData);
		}
	}

	public void SetOkButtonLabel(string text, int fontSize = 0)
	{
		SetButtonLabel(_btnOk.gameObject, text, fontSize);
	}

	public void SetCancelButtonLabel(string text, int fontSize = 0)
	{
		SetButtonLabel(_btnCancel.gameObject, text, fontSize);
	}

	void SetButtonLabel(GameObject btn, string text, int fontSize = 0)
	{
		UILabel label = UI_Utill.GetComponentRecursively<UILabel>(btn);
		label.text = text;

		// A fontSize of 0 keeps the label's current size.
		if(fontSize != 0)
		{
			label.fontSize = fontSize;
		}
	}

	public override void OnClosePopup()
	{
		// Does nothing while the close button is hidden, and does nothing for MT_NO_BTN or any
		// other type.
		if(!_btnClose.gameObject.activeSelf)
			return;

		if(MT_OK == _type)
		{
			OnOK();
		}
		else if(MT_OK_CANCEL == _type)
		{
			OnCancel();
		}
	}
}
