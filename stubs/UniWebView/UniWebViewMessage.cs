// Stand-in for the UniWebView plugin's UniWebViewMessage (a message from the page: scheme://path?key=value&..), written from the scripts' calls.
using System;
using System.Collections.Generic;

public class UniWebViewMessage
{
	public string rawMessage { get; private set; }
	public string scheme { get; private set; }
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }

	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage ?? "";
		args = new Dictionary<string, string>();
		string rest = this.rawMessage;
		int s = rest.IndexOf("://", StringComparison.Ordinal);
		scheme = s >= 0 ? rest.Substring(0, s) : "";
		if (s >= 0) rest = rest.Substring(s + 3);
		int q = rest.IndexOf('?');
		path = Uri.UnescapeDataString(q >= 0 ? rest.Substring(0, q) : rest);
		if (q < 0) return;
		foreach (string pair in rest.Substring(q + 1).Split('&'))
		{
			if (pair.Length == 0) continue;
			int e = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(e >= 0 ? pair.Substring(0, e) : pair);
			args[key] = e >= 0 ? Uri.UnescapeDataString(pair.Substring(e + 1)) : "";
		}
	}
}
