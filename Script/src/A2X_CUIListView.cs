/*
 * Extends a pooled list view so that, each frame, item objects scrolled out of the panel's clip
 * region are moved to the opposite end and rebound to a new data index. A flag chooses whether
 * indices wrap around or stop at the ends of the data. Items sit in the linked list m_listItem
 * ordered from the leading edge (left or top) to the trailing edge. Recycling works a column or
 * row at a time, taking nodes from First and appending them to Last, or the reverse.
 * OnGetItemCount supplies the data size and OnUpdateItem fills an object for an index, while
 * SetFocus springs the panel toward a chosen index.
 */
using UnityEngine;

[System.Serializable]
public class A2X_CUIListView : CUIListView
{
    /// <summary>
    /// 뷰 끝으로 스크롤했을때 반복 돌지 않는 리스트뷰
    /// </summary>

    protected bool m_isLoopDrag = true;

    /// <summary>
    /// Whether recycling wraps data indices around the ends; the field starts true, so a list whose
    /// Init(bool) is never called wraps.
    /// </summary>
    public bool isLoopDrag
    {
        get { return m_isLoopDrag; }
        set { m_isLoopDrag = value; }
    }

    #region override Methods
    /// <summary>
    /// Stores the wrap flag before calling the base Init(-1), so the first Update already sees it;
    /// the parameter defaults to false while the field defaults to true.
    /// </summary>
    public virtual void Init( bool isLoopDrag = false )
    {
        m_isLoopDrag = isLoopDrag;

        Init(-1);
    }


    /// <summary>
    /// For the active axis, runs two passes: one moves items that left the leading side to the
    /// trailing end, the other moves items that left the trailing side back to the front. Each
    /// outer while repeats until the end item is back within range, so a fast scroll can recycle
    /// several columns or rows in one frame.
    /// </summary>
    protected override void Update()
    {
        int index = 0;
        bool exit = true;
        float f = 0f;

        Vector3 pos;
        // finalClipRegion holds the view centre in x,y and its width and height in z,w; distances
        // below are measured from that centre.
        Vector4 clip = m_Panel.finalClipRegion;

        Transform t = null;
        CListViewItem item = null;


        if (m_bHorizontal)
        {
            while (exit)
            {
                item = m_listItem.First.Value;
                t = item.m_GameObject.transform;
                pos = t.localPosition;
                f = pos.x - clip.x;                         // 컨텐츠의 왼쪽과 뷰 끝의 간격
                if (f < -m_ExtentX)                          // 컨텐츠의 끝이 뷰를 벗어나면
                {
                    // A column holds m_rowCount items, so that many are moved together to keep the
                    // grid shape.
                    for (int i = 0; i < m_rowCount; i++)
                    {
                        item = m_listItem.First.Value;
                        t = item.m_GameObject.transform;
                        pos = t.localPosition;


                        // The recycled item jumps forward by the pool size. Example: 10 data
                        // items, m_MaxItemCount 6, index 7 becomes 13; wrapping makes it 3, while
                        // a non-wrapping list stops if this is the column's first item.
                        index = item.m_Index + m_MaxItemCount;
                        if (m_isLoopDrag)
                        {
                            // 좌측으로 반복되는 리스트에서 더이상 위치를 새로 측정할 데이터가 없다면
                            if (index >= OnGetItemCount())
                                index -= OnGetItemCount();
                        }
                        else
                        {      // 한번만 도는 리스트에서
                            if (i == 0 && index >= OnGetItemCount())
                            {      // 더이상 위치를 새로 측정할 데이터가 없다면
                                exit = false;
                                break;
                            }
                        }

                        item.m_Index = index;

                        pos.x += m_ExtentX2;

                        t.localPosition = pos;
                        {
                            t.name = index.ToString();
                            // Later items of a partial last column get an index past the data;
                            // they are still moved to keep the grid aligned, but are hidden
                            // instead of filled.
                            if (index < OnGetItemCount())
                            {
                                OnUpdateItem(index, item.m_GameObject);
                                item.m_GameObject.SetActive(true);
                            }
                            else
                            {
                                item.m_GameObject.SetActive(false);
                            }
                        }
                        // Moving the node from First to Last keeps m_listItem ordered by position,
                        // which the outer loop relies on when it re-reads First.
                        m_listItem.RemoveFirst();
                        m_listItem.AddLast(item);

                        // Bounds are invalidated after every move so the scroll view recomputes
                        // its content extent from the new positions.
                        m_ScrollView.InvalidateBounds();
                    }
                }
                else
                {
                    break;
                }
            }

            exit = true;

            // Reverse pass: items more than m_ExtentX right of the centre are moved to the front
            // with their index reduced by the pool size.
            while (exit)
            {
                item = m_listItem.Last.Value;
                t = item.m_GameObject.transform;
                pos = t.localPosition;
                f = pos.x - clip.x;
                if (f > m_ExtentX)
                {

                    for (int i = 0; i < m_rowCount; i++)
                    {
                        item = m_listItem.Last.Value;
                        t = item.m_GameObject.transform;
                        pos = t.localPosition;

                        index = item.m_Index - m_MaxItemCount;
                        if (m_isLoopDrag)
                        {
                            // Wrapping adds the data count back: index 2 with a pool of 6 and 10
                            // items gives -4, then 6.
                            if (index < 0)
                                index = OnGetItemCount() + index;
                        }

                        // Without wrapping, an index below zero ends the pass, even partway
                        // through a column, leaving the remaining items where they are.
                        if (index >= 0 && index < OnGetItemCount())
                        {
                            item.m_Index = index;
                            pos.x -= m_ExtentX2;

                            t.localPosition = pos;
                            {
                                t.name = index.ToString();
                                OnUpdateItem(index, item.m_GameObject);
                                item.m_GameObject.SetActive(true);
                            }

                            m_listItem.RemoveLast();
                            m_listItem.AddFirst(item);

                            m_ScrollView.InvalidateBounds();


                        }
                        else
                        {
                            exit = false;
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            // The vertical axis mirrors the horizontal one with y growing upward: the first item
            // counts as gone once it is more than m_ExtentY above the centre, and recycled items
            // move down by m_ExtentY2.
            while (exit)
            {
                item = m_listItem.First.Value;
                t = item.m_GameObject.transform;
                pos = t.localPosition;
                f = pos.y - clip.y;
                if (f > m_ExtentY)                          
                {
                    for (int i = 0; i < m_columnCount; i++)
                    {
                        item = m_listItem.First.Value;
                        t = item.m_GameObject.transform;
                        pos = t.localPosition;


                        index = item.m_Index + m_MaxItemCount;
                        if (m_isLoopDrag)
                        {
                            // 위로 반복되는 리스트에서 더이상 위치를 새로 측정할 데이터가 없다면
                            if (index >= OnGetItemCount())
                                index -= OnGetItemCount();
                        }
                        else
                        {      // 한번만 도는 리스트에서
                            if (i == 0 && index >= OnGetItemCount())
                            {      // 더이상 위치를 새로 측정할 데이터가 없다면
                                exit = false;
                                break;
                            }
                        }

                        item.m_Index = index;

                        pos.y -= m_ExtentY2;
                        t.localPosition = pos;
                        {
                            t.name = index.ToString();
                            if (index < OnGetItemCount())
                            {
                                OnUpdateItem(index, item.m_GameObject);

                                item.m_GameObject.SetActive(true);
                            }
                            else
                            {
                                item.m_GameObject.SetActive(false);
                            }
                        }
                        m_listItem.RemoveFirst();
                        m_listItem.AddLast(item);

                        m_ScrollView.InvalidateBounds();
                    }
                }
                else
                {
                    break;
                }
            }

            exit = true;

            while (exit)
            {
                item = m_listItem.Last.Value;
                t = item.m_GameObject.transform;
                pos = t.localPosition;
                f = pos.y - clip.y;
                // Items more than m_ExtentY below the centre are taken from the end and placed
                // above the current first item.
                if (f < -m_ExtentY)
                {

                    for (int i = 0; i < m_columnCount; i++)
                    {
                        item = m_listItem.Last.Value;
                        t = item.m_GameObject.transform;
                        pos = t.localPosition;

                        // Here the current index is read back from the transform name, which every
                        // recycling step sets to the index string.
                        index = int.Parse(t.name) - m_MaxItemCount;
                        if (m_isLoopDrag)
                        {
                            if (index < 0)
                                index = OnGetItemCount() + index;
                        }

                        if (index >= 0 && index < OnGetItemCount())
                        {
                            item.m_Index = index;
                            pos.y += m_ExtentY2;

                            t.localPosition = pos;
                            {
                                t.name = index.ToString();
                                OnUpdateItem(index, item.m_GameObject);

                                item.m_GameObject.SetActive(true);
                            }

                            m_listItem.RemoveLast();
                            m_listItem.AddFirst(item);

                            m_ScrollView.InvalidateBounds();


                        }
                        else
                        {
                            exit = false;
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Springs the panel so the column or row holding index is brought to the view centre, clamped
    /// so the view does not pass the content ends. Indices at or beyond the data count are ignored.
    /// </summary>
    public void SetFocus( int index, bool setBoundZero = false, bool isImmediate = false )
    {
        if ( index >= OnGetItemCount() )
            return;

        Vector3 movePos = new Vector3();

        Vector4 clip = m_Panel.finalClipRegion;

        // With setBoundZero the calculation uses 0 as the start bound; the saved value is restored
        // once the target is computed.
        var bkupBound = m_InitBound;
        if ( setBoundZero )
            m_InitBound = 0;


        if (m_bHorizontal)
        {
            // Example: m_rowCount 2, index 5 gives column 2; with item width 100 and bound 0 the
            // target is 200. View width 300 gives minPos 150, content 1000 gives maxPos 850, so
            // 200 stands; with clip.x 150 the panel shifts left by 50.
            int iCol = index / m_rowCount;
            var posX = m_InitBound + iCol * m_TotalItemSize.x;

            // If the content is narrower than the view, maxPos falls below minPos and the Min
            // applied last wins, so the target becomes maxPos.
            float minPos = m_InitBound + clip.z * 0.5f;
            float maxPos = m_InitBound + GetContentsSize() - (clip.z * 0.5f);
            posX = Mathf.Max( posX, minPos ); // 뷰의 왼쪽 끝을 넘어 u방지
            posX = Mathf.Min( posX, maxPos ); // 뷰의 오른쪽 끝을 넘어 u방지

            movePos.x = posX - clip.x;
        }
        else
        {
            // Rows go downward, so the target subtracts, and the clamp applies Min then Max,
            // leaving maxPos as the result when the content is shorter than the view.
            int iRow = index / m_columnCount;
            float posY = m_InitBound - iRow * m_TotalItemSize.y;

            float minPos = m_InitBound - clip.w * 0.5f;
            float maxPos = m_InitBound - GetContentsSize() + ( clip.w * 0.5f );
            posY = Mathf.Min( posY, minPos ); // 뷰의 아래쪽 끝을 넘어 u방지
            posY = Mathf.Max( posY, maxPos ); // 뷰의 위쪽 끝을 넘어 u방지

            movePos.y = posY - clip.y;
        }

        if ( setBoundZero )
            m_InitBound = bkupBound;

        // Strength 80000 makes the spring finish almost at once; 8 animates the move over several
        // frames.
        if ( isImmediate )
            SpringPanel.Begin( m_Panel.cachedGameObject, m_Panel.cachedTransform.localPosition - movePos, 80000 );
        else
            SpringPanel.Begin( m_Panel.cachedGameObject, m_Panel.cachedTransform.localPosition - movePos, 8 );
    }
}
