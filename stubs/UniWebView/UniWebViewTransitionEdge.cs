// Stand-in for the UniWebView plugin's UniWebViewTransitionEdge (the side a web view slides in from), written from the scripts' calls.
public enum UniWebViewTransitionEdge
{
	None, Top, Left, Bottom, Right
}
