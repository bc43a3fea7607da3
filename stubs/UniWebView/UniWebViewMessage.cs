// Stand-in for the UniWebView plugin's UniWebViewMessage (a message from the page), written from the scripts' calls: no page sends one.
using System.Collections.Generic;

public class UniWebViewMessage
{
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }
}
