/*
 * Lets an illustration icon be dragged from a list onto a 3D team slot. When the drag clone is
 * made, it records the icon it came from, jumps to the pointer, announces the start and sets the
 * drag root to the panel around the team-setting popup. On release it tries a list-to-main-slot
 * swap. It reports 1 for success or 0 for failure through a release event, then runs the drag-end
 * callback stored on the original icon.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using System;

public class IllustIconDrag : UIDragDropItem
{
    protected IllustIconDrag m_CurItem;
    [HideInInspector]
    public System.Action m_onDragEnd;

    protected override void OnClone(GameObject original)
    {  
        // The clone keeps the icon it was cloned from; release reads that icon's IllustIcon data
        // and callback, and does nothing at all while this is null.
        m_CurItem = original.GetComponent<IllustIconDrag>();
        
		Camera NGUICamera = NGUIScene.GetCamera();
        // The mouse position goes from screen to world space through the NGUI camera, then into
        // the parent's local space, so the clone sits under the pointer.
        Vector3 pos = NGUICamera.ScreenToWorldPoint(Input.mousePosition);
        gameObject.transform.localPosition = gameObject.transform.parent.InverseTransformPoint(pos);

        EventManager.dispatchEvent("IllustIconDragStart", null);
        
        UI_Utill.SetDragRoot(UI_Utill.GetComponentToParent<UIPanel>(PopMyInfoTeamSetting.m_Instance.gameObject).gameObject);
    }

    public void StartDragging(Action onDragEnd)
    {
        base.StartDragging();
        // Release invokes the callback stored on m_CurItem, the source icon, not the clone's own
        // field.
        m_onDragEnd = onDragEnd;
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if(m_CurItem == null)
        {
            return;
        }
        
        TeamSlot3D slot = UI_Utill.GetComponentToParent<TeamSlot3D>(surface);
        if(slot != null)
        {
            if( slot.interactable)
            {                
                if( slot != null)
                {
                    IllustIcon targetIllusion = m_CurItem.gameObject.GetComponent<IllustIcon>();
                    // A swap is tried only when neither the dragged icon nor the target slot is
                    // the leader; any other case reports 0.
                    if(targetIllusion.m_IsLeader == false && slot.isLeader() == false)
                    {
                        // The swap result decides the payload: 1 plus the formation voice on
                        // success, 0 when the swap is refused.
                        if (PopMyInfoTeamSetting.m_Instance.ListToMainSlotSwap(targetIllusion, slot))
                        {
                            EventManager.dispatchEvent("IllustIconDragRelease", new ZEvent(1));
                            targetIllusion.GetActor().PlayVoice("Formation", -1);
                        }
                        else
                        {
                            EventManager.dispatchEvent("IllustIconDragRelease", new ZEvent(0));
                        }
                    }
                    else
                    {
                        EventManager.dispatchEvent("IllustIconDragRelease", new ZEvent(0));
                    }
                }
                else
                {
                    EventManager.dispatchEvent("IllustIconDragRelease", new ZEvent(0));
                }
            }
            else
            {
                EventManager.dispatchEvent("IllustIconDragRelease", new ZEvent(0));
            }
        }
        else
        {
            EventManager.dispatchEvent("IllustIconDragRelease", new ZEvent(0));
        }        
        // The base release runs after the event is sent and before the drag-end callback.
        base.OnDragDropRelease(surface);

        if (m_CurItem.m_onDragEnd != null)
            m_CurItem.m_onDragEnd.Invoke();
    }
}
