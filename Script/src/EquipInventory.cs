using UnityEngine;

/// <summary>
/// The equipment slots of the detail screen; while an item is dragged, the slot it fits glows.
/// </summary>
public class EquipInventory : MonoBehaviour
{
	public GameObject m_Effect;

	public void SetEffect(EquipInvenItem item)
	{
		if (m_Effect != null)
			m_Effect.SetActive(item != null);
	}

	public void HideEffect()
	{
		if (m_Effect != null)
			m_Effect.SetActive(false);
	}
}
