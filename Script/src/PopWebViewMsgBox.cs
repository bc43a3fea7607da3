/*
 * Adds OK and cancel buttons under a web view popup. Pop loads the prefab, and SetData loads the
 * URL through the inherited Load, lays out the buttons for the type and stores parameterless
 * callbacks. Both button handlers close the popup before running their callback.
 */
using UnityEngine;

public class PopWebViewMsgBox : PopWebView
{
	private static int 		_nIndex 		= 0;
    
	private System.Action 	_okFunc 		= null;
	private System.Action 	_cancelFunc 	= null;

	public UIButton _btnOk;
	public UIButton _btnCancel;

	public UIGrid   _btnGrid;             // 버튼 그리드

	public static string MT_OK				= "MT_OK";				// ok 버튼만
	public static string MT_OK_CANCEL		= "MT_OK_CANCEL";		// ok, 버튼 둘다
	public static string MT_NO_BTN			= "MT_NO_BTN";			// 버튼 없음

	public static PopWebViewMsgBox Pop(string title, string url, string type = "MT_OK", System.Action On_Ok = null, System.Action On_Cancel = null)
	{
		PopWebViewMsgBox  pop     = A2X_UI_Base.AddUIFromResource<PopWebViewMsgBox>("Prefabs/UI_Rsc/PopWebViewMsgBox", true);

		A2X.Log(url);

		pop.SetData(title, url, type, On_Ok, On_Cancel);

		return pop;
	}

	// 타입에 따라 버튼이 다를때 세팅할 때 쓰임
	public void SetData(string title, string url, string type = "MT_OK", System.Action On_Ok = null, System.Action On_Cancel = null)
	{
		// Load sets the title and creates the view, and it does nothing if a view already exists.
		Load(url, title);

		// Only MT_OK changes the layout, centering OK and hiding cancel. The grid is then
		// repositioned around the buttons that remain.
		if(type == "MT_OK")
		{
			Vector3 pos = _btnOk.gameObject.transform.localPosition;
			pos.x = 0;
			_btnOk.gameObject.transform.localPosition = pos;

			_btnCancel.gameObject.SetActive(false);
		}
		
		_btnGrid.Reposition();

		// Callbacks are replaced only by non-null values.
		if(On_Ok != null)
		{
			_okFunc		= On_Ok;
		}

		if(On_Cancel != null)
		{
			_cancelFunc	= On_Cancel;
		}
	}
	
	// ok버튼 클릭
	public void OnOK()
	{
		OnClosePopup();

		if(_okFunc != null)
		{
			_okFunc();
		}
	}

	// cancel 버튼 클릭
	public void OnCancel()
	{
		OnClosePopup();

		if(_cancelFunc != null)
		{
			_cancelFunc();
		}
	}
}
