// Stand-in for the UniClipboard plugin (the device clipboard): no device, the text goes nowhere.
public static class UniClipboard
{
	public static void SetText(string text) { }
}
