/*
 * Shows a web page in a native UniWebView placed inside a popup. Load sizes the view from the
 * anchors of m_webViewSizeWidget, creates it, hooks the load-complete and message events, and
 * shows it. Further Load calls do nothing while a view exists. Each completed load updates the
 * back and forward buttons, and a close message from the page closes the popup. OnDestroy removes
 * any remaining view and dispatches an event.
 */
using UnityEngine;

public class PopWebView : A2X_PopupBase
{
	public UILabel				m_lblTitle;
	public UIWidget				m_webViewSizeWidget;	//웹뷰 사이즈로 사용한다
	public UIWidget				m_screenSizeBG;			//스크린 사이즈를 쓰는지 확인

	public UIButton				m_btnBack;
	public UIButton				m_btnFoward;

	private UniWebView			m_webView;

	public static PopWebView Pop(string url, string title, MonoBehaviour under)
	{
		PopWebView pop 		= A2X_UI_Base.AddUIFromResource<PopWebView>("Prefabs/UI_Rsc/PopWebView", true);

		A2X.Log(url);

		pop.Load(url, title);

		return pop;
	}

	[ContextMenu("Test")]
	public virtual void Test()
	{
		SetData();
	}

	void Start()
	{
		SetData();
	}

	//웹뷰 만들기
	UniWebView CreateWebView()
	{
		// Reuses an existing object named WebView if one is found and adds another UniWebView
		// component to it. Otherwise a new object is created.
		GameObject webviewGo = GameObject.Find ("WebView");

		if(webviewGo == null)
		{
			webviewGo	= new GameObject ("WebView");
		}

		UniWebView webview	= webviewGo.AddComponent<UniWebView> ();

		webview.backButtonEnable	= false;
		webview.zoomEnable			= true;
		webview.SetBackgroundColor (Color.black);		
		webview.SetShowSpinnerWhenLoading (false);

		return webview;
	}

	//웹뷰 받아오기
	public void Load(string url, string title)
    {
		if(m_webView != null)
			return;
		
		m_lblTitle.text				= title;

		// Maps the 720x1280 layout onto the device screen. For example, on a 1080x1920 screen:
		// gameH = 720/1280*1080 = 607.5, suplusH = (1920-607.5)/2 = 656.25 and ratio = 1080/1280 =
		// 0.84375. A top anchor absolute of -100 then gives top = 84.375+656.25 = 740.625.
		float pcW					= 720f;
		float pcH					= 1280f;

		float gameH					= pcW / pcH * UniWebViewHelper.screenWidth;
		float suplusH				= ( UniWebViewHelper.screenHeight - gameH ) / 2f;
		float ratio					= UniWebViewHelper.screenWidth / pcH;

		// The top and right anchor offsets are negated, while left and bottom are not. The int
		// casts below truncate, so 740.625 becomes 740.
		float top					= ( -m_webViewSizeWidget.topAnchor.absolute * ratio ) + suplusH;
		float left					= ( m_webViewSizeWidget.leftAnchor.absolute * ratio );
		float bottom				= ( m_webViewSizeWidget.bottomAnchor.absolute * ratio ) + suplusH;
		float right					= ( -m_webViewSizeWidget.rightAnchor.absolute * ratio );

		UniWebViewEdgeInsets inset	= new UniWebViewEdgeInsets ((int)top, (int)left, (int)bottom, (int)right);

		A2X.Log (string.Format ("GameH {0}  suplusH {1}", gameH, suplusH));
		A2X.Log (string.Format ("inset : left {0} right {1} top {2} bottom {3}", inset.left, inset.right, inset.top, inset.bottom));

		m_webView					= CreateWebView ();
		m_webView.insets			= inset;

		m_webView.url				= url;
		m_webView.OnLoadComplete 	+= OnLoadComplete;
		m_webView.OnReceivedMessage += OnReceivedMessage;

		m_webView.Load ();
		m_webView.Show (false, UniWebViewTransitionEdge.None, 0.4f, null);
	}

	bool OnWebViewClose(UniWebView webView)
	{
		Destroy (gameObject);
		return true;
	}

	void OnLoadComplete(UniWebView webView, bool success, string errorMessage) 
	{
		// The success flag is not checked. The buttons simply follow the view's history after
		// every load.
		if(m_webView.CanGoBack())
		{
			UI_Utill.ButtonEnable(m_btnBack, true);
		}
		else
		{
			UI_Utill.ButtonEnable(m_btnBack, false);
		}

		if(m_webView.CanGoForward())
		{
			UI_Utill.ButtonEnable(m_btnFoward, true);
		}
		else
		{
			UI_Utill.ButtonEnable(m_btnFoward, false);
		}
	}

	//JS에서 보낸 클로즈 메세지는 처리한
    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) 
    {
		if(message.path == "close")
		{
			OnClosePopup();
			// Destroyed and cleared here so OnDestroy does not destroy the view again.
			Destroy(m_webView);
			m_webView = null;
		}
		
		// Parses num1 and num2 from the message arguments and logs their sum, or logs Invalid
		// Input if either one is not an integer.
		if(message.path == "add")
        {
			int n1 = 0;
			int n2 = 0;

			if(int.TryParse (message.args["num1"], out n1) && int.TryParse (message.args["num2"], out n2))
			{
				int sum = n1 + n2;
				A2X.Log (n1.ToString () + " + " +n2+" = "+sum);
			}
			else
			{
				A2X.Log ("Invalid Input"); 
			}
        }
    }

	protected override void OnDestroy()
	{
		// Only the UniWebView component is destroyed here, not the WebView GameObject that holds
		// it.
		if(m_webView != null)
		{
			Destroy(m_webView);
		}

		m_webView = null;

		base.OnDestroy();

		EventManager.dispatchEvent("PopWebView_OnDestroy" , null);
	}

    public void SetData()
    {
    }

	public void OnClickBack()
	{
		if(m_webView != null)
		{
			m_webView.GoBack();
		}
	}

	public void OnClickFoward()
	{
		if(m_webView != null)
		{
			m_webView.GoForward();
		}
	}
}
