/*
 * Shows the player's counts for three tool items on their labels. A missing item shows a count of
 * zero in red. A label pulses from double size back to normal whenever its text changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class DigToolItemsUI : MonoBehaviour
{
	public UILabel m_Hoe;
	public UILabel m_BoxKey;
	public UILabel m_Pickax;

	private void Awake()
	{
		UpdateData();
	}

	public void UpdateData()
	{
		var labels = new Dictionary<string, UILabel>();
		labels.Add("hoe", m_Hoe);
		labels.Add("box_key", m_BoxKey);
		labels.Add("pickax", m_Pickax);

		foreach (var el in labels)
		{
			var itemID = el.Key;
			var count = 0;
			var color = Color.white;

			var item = PlayerInventory.GetItemByID(itemID);
			if (item != null)
			{
				count = item.Count;
			}
			else
			{
				color = Color.red;
			}

			var countStr = "×" + count;
			var label = el.Value;
			// Only a changed count restarts the scale pulse, so repeated calls with unchanged
			// inventory leave the labels still.
			if (countStr != label.text)
			{
				label.text = countStr;
				label.transform.localScale = new Vector3(2f, 2f, 1);
				TweenScale.Begin(label.gameObject, 0.5f, Vector3.one);
			}
			label.color = color;
		}
	}
}
