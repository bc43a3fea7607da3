/*
 * Character icon in a quest or field detail popup that turns a horizontal swipe into a single
 * previous-team or next-team switch per drag.
 */
using UnityEngine;

public class CharIconQuestDetail : CharIcon
{
    /// <summary>
    /// Accumulated horizontal drag distance, in NGUI drag delta units, needed before a switch.
    /// </summary>
    const float m_MaxDragMoveVal = 40f;
    bool m_DraggingEnd = false;
    float m_DragMoveVal = 0f;

    void OnDrag(Vector2 delta)
    {
        if (m_DraggingEnd == false)
        {
            // Direction comes from the latest delta, not the sum. For example, deltas of 15, 15
            // and 15 reach 45, pass 40 and go to the next team.
            bool isPrev = delta.x < 0;
            m_DragMoveVal += delta.x;
            if (Mathf.Abs(m_DragMoveVal) > m_MaxDragMoveVal)
            {
                // Looks for a quest detail popup first, then a field detail popup; with neither,
                // the swipe is used up without effect.
                var quest = UI_Utill.GetComponentToParent<PopQuestDetail>(gameObject);

                if (quest != null)
                {
                    if (isPrev)
                    {
                        quest.OnClickPrevTeam();
                    }
                    else
                    {
                        quest.OnClickNextTeam();
                    }
                }
                else
                {
                    var field = UI_Utill.GetComponentToParent<PopOpenFieldDetail>(gameObject);
                    if (field != null)
                    {
                        if (isPrev)
                        {
                            field.OnClickPrevTeam();
                        }
                        else
                        {
                            field.OnClickNextTeam();
                        }
                    }
                }
                m_DragMoveVal = 0f;
                // Blocks further switches until OnDragEnd resets the state.
                m_DraggingEnd = true;
            }
        }
    }

    void OnDragEnd()
    {
        m_DragMoveVal = 0f;
        m_DraggingEnd = false;
    }
}
