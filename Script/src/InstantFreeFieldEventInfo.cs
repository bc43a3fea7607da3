/*
 * Tooltip popup for field events, following the same shared-instance Pop/hide pattern. Pop creates
 * or reuses the instance, fills it from a RecvFreeFieldEvent, optionally raises its depth over
 * another UI and places it at the cursor. Horizontally it shifts only by half the background
 * width, scaled by the clicked UI's scale and with no extra gap, so the popup's near edge meets
 * the cursor. Vertically it is clamped so its centre stays within ±(360 - half height).
 */
using UnityEngine;

public class InstantFreeFieldEventInfo : A2X_PopupBase
{
    //팝업의 영역을 구하기 위한 스프라이트
    public UISprite _sprBg;

    public UILabel m_title;
    public FreeFieldEventIcon m_icon;
    public UILabel m_lblDesc;

    [HideInInspector]
    public RecvFreeFieldEvent m_recvInfo;



    public static InstantFreeFieldEventInfo _inst;
    public static InstantFreeFieldEventInfo Pop(RecvFreeFieldEvent info, MonoBehaviour clickedUi, MonoBehaviour under)
    {
        if(_inst == null)
        {
            _inst = AddUI<InstantFreeFieldEventInfo>("Prefabs/In_Asset/NGUI/PartyManager/InstantFreeFieldEventInfo", true);
        }
        _inst.gameObject.SetActive(true);

        _inst.SetData(info);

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
                // Example: a width of 300, scale 1 and cursor x 50 give t.x = 50 - 150 = -100.
                t.x = screenPos.x - (_inst._sprBg.width/2) * clickedUi.transform.localScale.x;
            }
            else
            {
                t.x = screenPos.x + (_inst._sprBg.width / 2) * clickedUi.transform.localScale.x;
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

    public void SetData(RecvFreeFieldEvent recvInfo)
    {
        m_recvInfo = recvInfo;

        m_icon.SetData(m_recvInfo);

        // Must come after m_icon.SetData, so any remaining time that call wrote is blanked in this
        // popup.
        m_icon.m_lblRemainTime.text = string.Empty;

        // The event type string is the lookup key for both the title and the description template.
        FieldEventInfo m_posInfo = FieldEventData.GetData( m_recvInfo.type);

        m_title.text = m_posInfo.Name;
        // These two types show Desc as plain text; every other type treats Desc as a format
        // string, with percent substituted for its {0} placeholder.
        if (recvInfo.type == "EliteMonster" || recvInfo.type == "Portal")
        {
            m_lblDesc.text = m_posInfo.Desc;
        }
        else
        {
            m_lblDesc.text = string.Format(m_posInfo.Desc, m_recvInfo.percent);
        }
        
    }
}
