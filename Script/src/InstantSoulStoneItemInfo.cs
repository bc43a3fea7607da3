/*
 * Soulstone tooltip popup with the same Pop/hide shape as the other instant popups. Pop creates or
 * reuses one instance, fills it from a MaterialInfo and raises its depth over under by 1. It
 * places the popup beside the cursor using a fixed 190 half-width plus a 65-unit gap scaled by the
 * clicked UI, clamped vertically to ±360. SetData always draws the piece icon and fills the title
 * and the two description labels.
 */
using UnityEngine;

public class InstantSoulStoneItemInfo : A2X_PopupBase
{
    //팝업의 영역을 구하기 위한 스프라이트
    public UISprite _sprBg;

    public MaterialIconPiece m_icon;
    public UILabel m_lblTitle;
    public UILabel m_lblGetDesc;
    public UILabel m_lblDesc;

    [HideInInspector]
    public MaterialInfo m_itemInfo;

    public static InstantSoulStoneItemInfo _inst;
    public static InstantSoulStoneItemInfo Pop(MaterialInfo itm, MonoBehaviour clickedUi, MonoBehaviour under)
    {
        if(_inst == null)
        {
            _inst = AddUI<InstantSoulStoneItemInfo>("Prefabs/In_Asset/NGUI/PartyManager/InstantSoulStoneItemInfo", true);
        }
        _inst.gameObject.SetActive(true);

        _inst.SetData(itm);

        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, _inst.gameObject, 1);
        }

        //좌표 조정
        if (clickedUi != null)
        {
            Vector3 screenPos = Vector3.zero;
            screenPos = UI_Utill.GetMouseScreenPos();

            Vector3 t = _inst.transform.localPosition;

            if (screenPos.x > 0)
            {
                // Example: cursor x 200 and scale 1 give 200 - 190 - 65 = -55.
                t.x = screenPos.x - 190 - 65 * clickedUi.transform.localScale.x;
            }
            else
            {
                t.x = screenPos.x + 190 + 65 * clickedUi.transform.localScale.x;
            }


            var backWidthCenter = 360;
            var backHeightCenter = _inst._sprBg.height / 2;

            var upDiff = screenPos.y + backHeightCenter;
            var downDiff = screenPos.y - backHeightCenter;

            t.y = screenPos.y;

            if (upDiff > backWidthCenter)
            {
                t.y = backWidthCenter - backHeightCenter;
            }
            if (downDiff < -backWidthCenter)
            {
                // With a height of 200, a cursor at y -300 gives downDiff -400 < -360, so t.y
                // becomes -260 and the bottom edge rests at -360.
                t.y = -backWidthCenter + backHeightCenter;
            }

            _inst.transform.localPosition = t;
        }
        return _inst;
    }
    public static void hide()
    {
        if(_inst != null)
        {
            _inst.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start () {
		
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetData(MaterialInfo itmInfo)
    {
        m_itemInfo = itmInfo;
        
        // Both branches set the piece icon the same way; only other subtypes also log an error.
        if( itmInfo.SubType == "LeaderSoulstone" || itmInfo.SubType == "AllySoulstone")
        {
            m_icon.SetData(m_itemInfo, 0);
        }
        else
        {
            m_icon.SetData(m_itemInfo, 0);
            A2X.LogError("!!!!!!!!!!!!!!");
        }
        
        m_lblTitle.text = m_itemInfo.Name;

        m_lblGetDesc.text = m_itemInfo.GetDesc;
        m_lblDesc.text = m_itemInfo.Desc;
    }
}
