/*
 * Recycles a fixed number of row objects in a vertically scrolling NGUI panel to show a longer
 * data list. m_ObjectList keeps the pooled rows in display order, each tagged with m_Idx into
 * m_ObjectListTarget. Once the pool is full, each clip move uses the scroll direction to decide
 * what happens. Rows at the top are moved to the bottom with the following data indices, or rows
 * at the bottom are moved to the top with the preceding ones. Subclasses fill and place each row
 * through the two ContentSwap overrides, which advance the position passed by ref.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIObjectPoolPanel<LIST_CLASS, LIST_UI> : MonoBehaviour where LIST_UI : UIPoolParent
{
	public UIPanel m_Panel;
	public int m_ObjectPoolCapacity;
	public int m_ObjectPoolCutRange;

	protected UIObjectPool m_UIObjectPool = new UIObjectPool();
	protected List<PoolUI<LIST_UI>> m_ObjectList = new List<PoolUI<LIST_UI>>();

	protected List<LIST_CLASS> m_ObjectListTarget;

	private float m_PanelSizeY;
	private float m_PreviousY;

	protected virtual void Awake()
	{
		m_Panel.onClipMove += OnDragMove;
		m_PanelSizeY = m_Panel.baseClipRegion.w / 2;
		m_UIObjectPool.Capacity = m_ObjectPoolCapacity;
		m_UIObjectPool.CutRange = m_ObjectPoolCutRange;
	}

	private void OnDestroy()
	{
		m_ObjectListTarget = null;
		m_ObjectList.Clear();
	}

	public void Clear()
	{
		m_UIObjectPool.Clear();
		m_ObjectList.Clear();
	}

	/// <summary>
	/// Takes the first pooled row out of the list and returns its object for reuse by the caller.
	/// </summary>
	protected GameObject RecycleObject()
	{
		GameObject obj = m_ObjectList[0].m_PoolUI.gameObject;
		m_ObjectList.Remove(m_ObjectList[0]);
		return obj;
	}

	void OnDragMove(UIPanel panel)
	{
		if (m_ObjectListTarget == null)
			return;

		// No swapping until the pool holds Capacity rows.
		if (m_ObjectList.Count < m_UIObjectPool.Capacity)
			return;

		float halfH = m_Panel.GetViewSize().y / 2.0f;
		float y_pos = m_Panel.clipOffset.y;

		// A rising clip offset reveals earlier rows: once the view's top edge passes the bottom of
		// the first row, earlier data is loaded above it. A falling offset compares the view's
		// bottom edge with the last row's position instead.
		if (y_pos > m_PreviousY)
		{
			float sumTop = y_pos + m_Panel.baseClipRegion.y + halfH;
			float firstOne = m_ObjectList[0].m_PoolUI.transform.localPosition.y - m_ObjectList[0].m_PoolUI.m_Height;
			if (sumTop > firstOne)
			{
				ForwardMessageSwap();
			}
		}
		else if (y_pos < m_PreviousY)
		{
			float sumBot = y_pos + m_Panel.baseClipRegion.y - halfH;
			float lastOne = m_ObjectList[m_UIObjectPool.Capacity - 1].m_PoolUI.transform.localPosition.y;
			if (sumBot < lastOne)
			{
				LastMessageSwap();
			}
		}

		m_PreviousY = y_pos;
	}

	void LastMessageSwap()
	{
		if (m_ObjectListTarget.Count < m_UIObjectPool.Capacity)
			return;

		// Nothing to do when the last row already shows the final item.
		if (m_ObjectList[m_UIObjectPool.Capacity - 1].m_Idx + 1 == m_ObjectListTarget.Count)
			return;

		int nRange = GetRaiseUISwapRange();

		PoolUI<LIST_UI> last = m_ObjectList[m_UIObjectPool.Capacity - 1];

		List<PoolUI<LIST_UI>> getObjectList = m_ObjectList.GetRange(0, nRange);

		int nIdx = 0;
		int nStart = last.m_Idx + 1;
		// Filling starts just below the last row.
		float lastPos = last.m_PoolUI.transform.localPosition.y - last.m_PoolUI.m_Height;
		for (int i = nStart; i < (nStart + nRange); ++i)
		{
			if (i >= m_ObjectListTarget.Count) break;
			LastMessageContentSwap(i, getObjectList[nIdx], ref lastPos);
			++nIdx;
		}

		m_ObjectList.RemoveRange(0, nRange);
		for (int i = 0; i < getObjectList.Count; ++i)
		{
			m_ObjectList.Add(getObjectList[i]);
		}
	}

	void ForwardMessageSwap()
	{
		if (m_ObjectListTarget.Count < m_UIObjectPool.Capacity)
			return;

		if (m_ObjectList[0].m_Idx == 0)
			return;

		PoolUI<LIST_UI> first = m_ObjectList[0];

		int nRange = GetFallUISwapRange();
		int nStart = m_UIObjectPool.Capacity - nRange;
		// The last nRange rows are reused. With the first row at index 3 and CutRange 10, three
		// rows get indices 2, 1 and 0 and are inserted in reverse, so the list stays in ascending
		// order.
		List<PoolUI<LIST_UI>> getObjectList = m_ObjectList.GetRange(nStart, nRange);

		int nIdx = 0;
		int nLast = first.m_Idx - 1;
		float firstPos = first.m_PoolUI.transform.localPosition.y;
		for (int i = nLast; i > (nLast - nRange); --i)
		{
			if (i < 0) break;
			ForwardMessageContentSwap(i, getObjectList[nIdx], ref firstPos);
			++nIdx;
		}

		m_ObjectList.RemoveRange(nStart, nRange);
		int nInsert = 0;
		for (int i = nRange - 1; i >= 0; --i)
		{
			m_ObjectList.Insert(nInsert++, getObjectList[i]);
		}
	}

	int GetRaiseUISwapRange()
	{
		int getCount = m_ObjectList.Count;
		int nRange = m_UIObjectPool.CutRange;
		// Items left below the last row. With 50 items, last index 45 and CutRange 10 this gives
		// 4, so 4 rows move.
		int nLast = m_ObjectListTarget.Count - m_ObjectList[getCount - 1].m_Idx - 1;

		if (nLast < m_UIObjectPool.CutRange)
		{
			nRange = nLast;
		}

		return nRange;
	}

	int GetFallUISwapRange()
	{
		int nRange = m_UIObjectPool.CutRange;
		// Capped so indices never go below 0.
		if (m_ObjectList[0].m_Idx < m_UIObjectPool.CutRange)
		{
			nRange = m_ObjectList[0].m_Idx;
		}

		return nRange;
	}

	protected virtual void LastMessageContentSwap(int idx, PoolUI<LIST_UI> refreshUI, ref float lastPos) { }
	protected virtual void ForwardMessageContentSwap(int idx, PoolUI<LIST_UI> refreshUI, ref float lastPos) { }
}

public abstract class UIPoolParent : MonoBehaviour
{
	/// <summary>
	/// Row height used to find the bottom of a row from its position.
	/// </summary>
	public abstract int m_Height
	{
		get;
	}
}
