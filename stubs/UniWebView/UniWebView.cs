// Stand-in for the UniWebView plugin's UniWebView (an in-app web page): holds its settings; loading completes at once with no page.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;

	public string url;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool backButtonEnable = true;
	public bool zoomEnable;

	public Color backgroundColor { get; private set; }
	public bool showSpinnerWhenLoading { get; private set; }
	public bool isShowing { get; private set; }

	public void SetBackgroundColor(Color color) { backgroundColor = color; }

	public void SetShowSpinnerWhenLoading(bool show) { showSpinnerWhenLoading = show; }

	// No page is drawn here: the load is reported done (without success) at once.
	public void Load()
	{
		if (OnLoadComplete != null) OnLoadComplete(this, false, "web view not available");
	}

	public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, System.Action finishAction)
	{
		isShowing = true;
		if (finishAction != null) finishAction();
	}

	public bool CanGoBack() { return false; }
	public bool CanGoForward() { return false; }
	public void GoBack() { }
	public void GoForward() { }

	// Delivers a message as the page's script would (a uniwebview:// url).
}
