/*
 * Keeps the widget depths of the bar container sorted: the first call lets UI_Utill.ZOrderSorting
 * choose a gap and caches it, and later calls reuse that gap.
 */
using UnityEngine;

public class BattleHPRoot : MonoBehaviour
{
    private int widgetGap = -1;

    //NGUI ZOrderSorting
    [ContextMenu("Test")]
    public virtual void Test()
    {
        ZOrderSorting();        
    }
    
    /// <summary>
    /// UIWidget.depth를 정렬해주는 함수
    /// </summary>
    public void ZOrderSorting()
    {
        if (widgetGap < 0)
        {            
            widgetGap = UI_Utill.ZOrderSorting(transform, -1);
        }     
        else
        {
            UI_Utill.ZOrderSorting(transform, widgetGap);
        }
    }
}
