/*
 * Drives dragging an inventory equipment icon onto the equip area of the detail popup. When a drag
 * begins, OnClone runs on the clone, keeps a reference to the source icon, places the clone under
 * the pointer, highlights the item in the inventory and clears its new-item marker. On release the
 * highlight is hidden, and a drop over m_InvenWidget is checked against job, current wearer and
 * other wearers before equipping. Every path dispatches EquipIconDragRelease, carrying 1 only when
 * the item was equipped directly, and the end callback is then read from the source icon.
 */
using UnityEngine;

public class EquipIconDrag : UIDragDropItem
{
    public UIWidget m_InvenWidget;

    protected EquipIconDrag m_CurItem;

    [HideInInspector]
    public System.Action m_onDragEnd;

    protected override void OnClone(GameObject original)
    {
        m_CurItem = original.GetComponent<EquipIconDrag>();

        Camera cam = NGUIScene.GetCamera();
        Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
        // The pointer is turned from screen to world space and then into the parent's local space,
        // so the clone starts under the cursor.
        gameObject.transform.localPosition = gameObject.transform.parent.InverseTransformPoint(pos);

        EventManager.dispatchEvent("EquipIconDragStart", null);

        GameObject goDragRoot = UI_Utill.SetDragRoot(original.GetComponentToParent<UIPanel>().gameObject);

        // effect on
        EquipInvenIcon icon = m_CurItem.GetComponent<EquipInvenIcon>();
        PopMyDetailInfo.m_Instance.m_EquipInfo.m_EquipInventory.SetEffect(icon.Item);

        // 아이템에 NEW 표시가 나와 있는 경우는 드래그를 시작하면 끈다.
        if( icon.m_NewSprite.gameObject.activeSelf )
        {
            RedDotMgr.RemoveNewItem(icon.Item);
            icon.m_NewSprite.gameObject.SetActive(false);
        }
    }
    public void StartDragging( System.Action onDragEnd )
    {
        base.StartDragging();
        // Set this on the icon the drag starts from, because the release handler reads it through
        // m_CurItem, the source icon.
        m_onDragEnd = onDragEnd;
    }

    protected override void OnDragDropRelease(GameObject surface)
    {        
        // effect off
        PopMyDetailInfo.m_Instance.m_EquipInfo.m_EquipInventory.HideEffect();

        if (m_CurItem == null)
            return;

        if (UI_Utill.IsHoverWidget( m_InvenWidget ))
        {
            A2X.Log("Drop in InvenWidget!");

            EquipInvenIcon icon = m_CurItem.GetComponent<EquipInvenIcon>();
            CAlly popActor = PopMyDetailInfo.m_Instance.Actor;
            CAlly equipedActor = icon.Item.GetEquipedActor();
            
            EquipItemBase equipInfo = (EquipItemBase)icon.Item.GetStaticInfo();

            // The checks run in order: job lock, already worn by this actor, worn by another ally,
            // free.
            if ( equipInfo.JobId != "None" && equipInfo.JobId != popActor.Status.JOB)
            {
                var p = popSmallNotice.Pop(LM.Tr("KEY_OtherJobEquipItem"), 2f,false,false);
                UI_Utill.SetPanelDepthUp(p.gameObject, PopMyDetailInfo.m_Instance.gameObject, 1, true);
                EventManager.dispatchEvent("EquipIconDragRelease", new ZEvent(0));
            }
            // 자신이 착용하고 있는 장비
            else if (PopMyDetailInfo.m_Instance.Actor == equipedActor)
            {
                var p = popSmallNotice.Pop(LM.Tr("KEY_EquipedItem"), 2f,false,false);
                UI_Utill.SetPanelDepthUp(p.gameObject, PopMyDetailInfo.m_Instance.gameObject, 1, true);
                EventManager.dispatchEvent("EquipIconDragRelease", new ZEvent(0));
            }
            else if (equipedActor != null)
            {
                // The release event is sent with 0 right away, before the user answers; equipping
                // happens only in the OK callback.
                PopTitleMsgBox popup = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_OtherAllyEquiped"), PopTitleMsgBox.MT_OK_CANCEL,
                    (o) =>
                    {
                        PopMyDetailInfo.m_Instance.m_EquipInfo.EquipItem(icon.Item);
                    },
                    null);
                popup.SetOkButtonLabel(LM.Tr("KEY_Equip"));
                EventManager.dispatchEvent("EquipIconDragRelease", new ZEvent(0));
            }
            else
            {
                PopMyDetailInfo.m_Instance.m_EquipInfo.EquipItem(icon.Item);
                EventManager.dispatchEvent("EquipIconDragRelease", new ZEvent(1));
            }
        }
        else
            EventManager.dispatchEvent("EquipIconDragRelease", new ZEvent(0));

        base.OnDragDropRelease(surface);

        if (m_CurItem.m_onDragEnd != null)
            m_CurItem.m_onDragEnd();
    }
}
