using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling list that shows any number of entries with a fixed set of recycled slots made from
/// m_Item. Entries are laid out m_columnCount per row (vertical) or m_rowCount per column
/// (horizontal); OnGetItemCount gives the number of entries and OnUpdateItem fills a slot.
/// </summary>
[System.Serializable]
public class CUIListView : MonoBehaviour
{
	public GameObject m_Item;
	public UIScrollView m_ScrollView;
	public UIPanel m_Panel;
	public bool m_bHorizontal = false;
	public int m_rowCount = 1;
	public int m_columnCount = 1;
	/// <summary>
	/// Size of one slot with its spacing.
	/// </summary>
	public Vector2 m_TotalItemSize = new Vector2(100f, 100f);

	public Func<int> OnGetItemCount;
	public Action<int, GameObject> OnUpdateItem;

	protected LinkedList<CListViewItem> m_listItem = new LinkedList<CListViewItem>();
	protected int m_MaxItemCount = 0;
	// Half and whole length of the strip of slots along the scroll axis.
	protected float m_ExtentX = 0f;
	protected float m_ExtentX2 = 0f;
	protected float m_ExtentY = 0f;
	protected float m_ExtentY2 = 0f;
	// Content start along the scroll axis (left edge, or top edge) in panel space.
	protected float m_InitBound = 0f;

	private bool m_isInit = false;
	private Vector3 m_InitPanelPos;
	private Vector2 m_InitClipOffset;

	public bool IsInit
	{
		get { return m_isInit; }
	}

	public int ColumnCount
	{
		get { return m_columnCount; }
	}

	public LinkedList<CListViewItem> CurList
	{
		get { return m_listItem; }
	}

	protected int ItemCount
	{
		get { return OnGetItemCount != null ? OnGetItemCount() : 0; }
	}

	/// <summary>
	/// Makes the slots. A positive count sets the entries per line (columns, or rows when
	/// horizontal); -1 keeps the prefab's setting.
	/// </summary>
	public virtual void Init(int count = -1)
	{
		if (count > 0)
		{
			if (m_bHorizontal)
				m_rowCount = count;
			else
				m_columnCount = count;
		}
		m_rowCount = Mathf.Max(1, m_rowCount);
		m_columnCount = Mathf.Max(1, m_columnCount);

		if (m_ScrollView == null)
			m_ScrollView = GetComponentInParent<UIScrollView>();
		if (m_Panel == null && m_ScrollView != null)
			m_Panel = m_ScrollView.GetComponent<UIPanel>();
		if (m_Panel == null)
			m_Panel = GetComponentInParent<UIPanel>();
		if (m_Panel == null || m_Item == null)
		{
			A2X.LogError("CUIListView : no panel or item in " + name);
			return;
		}

		if (!m_isInit)
		{
			m_InitPanelPos = m_Panel.cachedTransform.localPosition;
			m_InitClipOffset = m_Panel.clipOffset;
		}

		foreach (CListViewItem item in m_listItem)
		{
			if (item.m_GameObject != null)
				Destroy(item.m_GameObject);
		}
		m_listItem.Clear();

		Vector4 clip = m_Panel.finalClipRegion;
		int lines;
		if (m_bHorizontal)
		{
			lines = Mathf.CeilToInt(clip.z / Mathf.Max(1f, m_TotalItemSize.x)) + 1;
			m_MaxItemCount = lines * m_rowCount;
			m_ExtentX2 = lines * m_TotalItemSize.x;
			m_ExtentX = m_ExtentX2 * 0.5f;
			m_InitBound = clip.x - clip.z * 0.5f;
		}
		else
		{
			lines = Mathf.CeilToInt(clip.w / Mathf.Max(1f, m_TotalItemSize.y)) + 1;
			m_MaxItemCount = lines * m_columnCount;
			m_ExtentY2 = lines * m_TotalItemSize.y;
			m_ExtentY = m_ExtentY2 * 0.5f;
			m_InitBound = clip.y + clip.w * 0.5f;
		}

		for (int i = 0; i < m_MaxItemCount; i++)
		{
			GameObject go = NGUITools.AddChild(gameObject, m_Item);
			go.name = i.ToString();
			m_listItem.AddLast(new CListViewItem { m_Index = i, m_GameObject = go });
		}
		m_Item.SetActive(false);

		m_isInit = true;
		Reset();
	}

	/// <summary>
	/// Slot position of an entry index.
	/// </summary>
	protected Vector3 GetItemPos(int index)
	{
		Vector4 clip = m_Panel.finalClipRegion - new Vector4(m_Panel.clipOffset.x, m_Panel.clipOffset.y, 0f, 0f);
		Vector3 pos = Vector3.zero;
		if (m_bHorizontal)
		{
			int col = index / m_rowCount;
			int row = index % m_rowCount;
			pos.x = m_InitBound + (col + 0.5f) * m_TotalItemSize.x;
			pos.y = clip.y + clip.w * 0.5f - (row + 0.5f) * m_TotalItemSize.y;
		}
		else
		{
			int row = index / m_columnCount;
			int col = index % m_columnCount;
			pos.x = clip.x - clip.z * 0.5f + (col + 0.5f) * m_TotalItemSize.x;
			pos.y = m_InitBound - (row + 0.5f) * m_TotalItemSize.y;
		}
		return pos;
	}

	/// <summary>
	/// Length of the whole content along the scroll axis.
	/// </summary>
	public float GetContentsSize()
	{
		int count = ItemCount;
		if (m_bHorizontal)
			return Mathf.CeilToInt((float)count / m_rowCount) * m_TotalItemSize.x;
		return Mathf.CeilToInt((float)count / m_columnCount) * m_TotalItemSize.y;
	}

	/// <summary>
	/// Puts the slots back on the first entries and fills them again.
	/// </summary>
	public virtual void Reset()
	{
		if (!m_isInit)
			return;
		int index = 0;
		foreach (CListViewItem item in m_listItem)
		{
			item.m_Index = index;
			item.m_GameObject.transform.localPosition = GetItemPos(index);
			index++;
		}
		Refresh(false);
	}

	/// <summary>
	/// Scrolls the panel back to where it started.
	/// </summary>
	public void RefreshInitPanelPos()
	{
		if (!m_isInit)
			return;
		SpringPanel sp = m_Panel.GetComponent<SpringPanel>();
		if (sp != null)
			sp.enabled = false;
		m_Panel.cachedTransform.localPosition = m_InitPanelPos;
		m_Panel.clipOffset = m_InitClipOffset;
		if (m_ScrollView != null)
			m_ScrollView.InvalidateBounds();
	}

	/// <summary>
	/// Fills every slot again from the current data; with reposition, slots left past the end of
	/// shorter data go back to the start.
	/// </summary>
	public virtual void Refresh(bool reposition = true)
	{
		if (!m_isInit)
			return;
		int count = ItemCount;
		if (reposition && m_listItem.Count > 0 && m_listItem.First.Value.m_Index >= count)
		{
			Reset();
			RefreshInitPanelPos();
			return;
		}
		foreach (CListViewItem item in m_listItem)
			ShowSlot(item, count);
		if (m_ScrollView != null)
			m_ScrollView.InvalidateBounds();
	}

	/// <summary>
	/// The slot showing the entry, null when it is not on a slot.
	/// </summary>
	public GameObject GetItem(int index)
	{
		foreach (CListViewItem item in m_listItem)
		{
			if (item.m_Index == index)
				return item.m_GameObject;
		}
		return null;
	}

	/// <summary>
	/// Scrolls so the entry's line is in view; the returned spring tells when the move ends.
	/// </summary>
	public SpringPanel SetFocus(int index, bool isImmediate = false)
	{
		if (!m_isInit || index < 0 || index >= ItemCount)
			return null;

		Vector4 clip = m_Panel.finalClipRegion;
		Vector3 move = Vector3.zero;
		if (m_bHorizontal)
		{
			float posX = m_InitBound + (index / m_rowCount) * m_TotalItemSize.x + clip.z * 0.5f;
			posX = Mathf.Min(posX, m_InitBound + Mathf.Max(GetContentsSize(), clip.z) - clip.z * 0.5f);
			move.x = posX - clip.x;
		}
		else
		{
			float posY = m_InitBound - (index / m_columnCount) * m_TotalItemSize.y - clip.w * 0.5f;
			posY = Mathf.Max(posY, m_InitBound - Mathf.Max(GetContentsSize(), clip.w) + clip.w * 0.5f);
			move.y = posY - clip.y;
		}
		return SpringPanel.Begin(m_Panel.cachedGameObject, m_Panel.cachedTransform.localPosition - move, isImmediate ? 80000f : 8f);
	}

	/// <summary>
	/// Moves slots that left the view to the other end and gives them the next entries.
	/// </summary>
	protected virtual void Update()
	{
		if (!m_isInit || m_listItem.Count == 0)
			return;

		int count = ItemCount;
		Vector4 clip = m_Panel.finalClipRegion;
		int perLine = m_bHorizontal ? m_rowCount : m_columnCount;

		for (int guard = 0; guard < m_MaxItemCount; guard++)
		{
			CListViewItem head = m_listItem.First.Value;
			Vector3 pos = head.m_GameObject.transform.localPosition;
			bool outHead = m_bHorizontal ? (pos.x - clip.x < -m_ExtentX) : (pos.y - clip.y > m_ExtentY);
			if (!outHead || head.m_Index + m_MaxItemCount >= count)
				break;
			for (int i = 0; i < perLine; i++)
				MoveSlot(m_listItem.First.Value, m_MaxItemCount, count, true);
		}

		for (int guard = 0; guard < m_MaxItemCount; guard++)
		{
			CListViewItem tail = m_listItem.Last.Value;
			Vector3 pos = tail.m_GameObject.transform.localPosition;
			bool outTail = m_bHorizontal ? (pos.x - clip.x > m_ExtentX) : (pos.y - clip.y < -m_ExtentY);
			if (!outTail || m_listItem.First.Value.m_Index - perLine < 0)
				break;
			for (int i = 0; i < perLine; i++)
				MoveSlot(m_listItem.Last.Value, -m_MaxItemCount, count, false);
		}
	}

	// A slot shows the row of its index, or hides past the list's ends.
	private void ShowSlot(CListViewItem item, int count)
	{
		item.m_GameObject.name = item.m_Index.ToString();
		if (item.m_Index >= 0 && item.m_Index < count)
		{
			item.m_GameObject.SetActive(true);
			if (OnUpdateItem != null)
				OnUpdateItem(item.m_Index, item.m_GameObject);
		}
		else
			item.m_GameObject.SetActive(false);
	}

	private void MoveSlot(CListViewItem item, int step, int count, bool toEnd)
	{
		item.m_Index += step;
		item.m_GameObject.transform.localPosition = GetItemPos(item.m_Index);
		ShowSlot(item, count);

		if (toEnd)
		{
			m_listItem.RemoveFirst();
			m_listItem.AddLast(item);
		}
		else
		{
			m_listItem.RemoveLast();
			m_listItem.AddFirst(item);
		}
		if (m_ScrollView != null)
			m_ScrollView.InvalidateBounds();
	}
}
