// Stand-in for the UniWebView plugin's UniWebViewEdgeInsets (the margins of the web view), written from the scripts' calls.
public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}
