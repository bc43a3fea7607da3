/*
 * Drag-and-drop item for inventory character icons. When NGUI clones the dragged icon, it records
 * the original's drag component and sets a drag root from the original's enclosing panel.
 */
using UnityEngine;

public class CharIconDrag : UIDragDropItem
{
    protected CharIconDrag m_CurItem;
    public CharInvenIcon m_Icon;
    protected override void OnClone(GameObject original)
    {
        m_CurItem = original.GetComponent<CharIconDrag>();

        var DragRoot = UI_Utill.SetDragRoot(UI_Utill.GetComponentToParent<UIPanel>(original).gameObject);
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
    }
}
