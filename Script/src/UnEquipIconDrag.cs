/*
 * Handles dragging an equipped item's icon. If the pointer is not over m_InvenWidget on release,
 * the dragged icon's item is unequipped through PopMyDetailInfo before the base release runs.
 */
using UnityEngine;

public class UnEquipIconDrag : UIDragDropItem
{
    public UIWidget m_InvenWidget;   

    protected UnEquipIconDrag m_CurItem = null;

    /// <summary>
    /// Runs on the drag clone: it records the original icon, places the clone under the mouse in
    /// its parent's space and sets the drag root from the original's enclosing UIPanel.
    /// </summary>
    protected override void OnClone(GameObject original)
    {
        m_CurItem = original.GetComponent<UnEquipIconDrag>();

        Camera camera = NGUIScene.GetCamera();
        Vector3 mouse = camera.ScreenToWorldPoint(Input.mousePosition);
        gameObject.transform.localPosition = gameObject.transform.parent.InverseTransformPoint(mouse);

        var panel = UI_Utill.GetComponentToParent<UIPanel>(original);

        GameObject drag_root = UI_Utill.SetDragRoot(panel.gameObject);
    }
    protected override void OnDragDropRelease(GameObject surface)
    {
        // With no recorded original the release is ignored entirely, including the base handling.
        if (m_CurItem == null)
        {
            return;
        }

        if (!UI_Utill.IsHoverWidget(m_InvenWidget))
        {
            A2X.Log("Drop in InvenWidget!");

            EquipInvenIcon dragIcon = m_CurItem.GetComponent<EquipInvenIcon>();

            PopMyDetailInfo.m_Instance.m_EquipInfo.UnEquipItem(dragIcon.Item);

        }

        base.OnDragDropRelease(surface);
    }    
}
