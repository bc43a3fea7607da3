// Stand-in for NGUI's UIPopupList (a drop-down list), written from the scripts' calls.
using System.Collections.Generic;

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();

	// The chosen item.
	public string value;

	public void AddItem(string text) { items.Add(text); }
}
