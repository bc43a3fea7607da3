/*
 * Plain-text tooltip. Pop creates or reuses one shared instance and sets the message. It raises
 * the popup's depth over the nearest A2X_UI_Base above the clicked control, then places it 65
 * scaled units beside the cursor. It clamps it vertically to ±360, adds the caller's offset and
 * fades it in. hide deactivates the instance, and OnClose destroys it.
 */
using UnityEngine;

public class InstantString : A2X_PopupBase
{
    //팝업의 영역을 구하기 위한 스프라이트
    public UISprite _sprBg;

    public UILabel m_lblDesc;

    public static InstantString _inst;
    public static InstantString Pop(string strMsg, MonoBehaviour clickedUi, Vector2 offset)
    {
        if(_inst == null)
        {
            _inst = AddUI<InstantString>("Prefabs/In_Asset/NGUI/_BaseObj/InstantString", true);
        }
        _inst.gameObject.SetActive(true);

        _inst.SetData(strMsg);

        // The depth reference is the nearest A2X_UI_Base ancestor of the clicked control.
        var p = UI_Utill.GetComponentToParent<A2X_UI_Base>(clickedUi.gameObject);
        UI_Utill.SetPanelDepthUp(p.gameObject, _inst.gameObject, 1);

        //좌표 조정
        if (clickedUi != null)
        {
            Vector3 screenPos = Vector3.zero;
            screenPos = UI_Utill.GetMouseScreenPos();

            Vector3 t = _inst.transform.localPosition;

            if (screenPos.x > 0)
            {
                // There is no half-width term here, so only the 65-unit gap separates the popup's
                // pivot from the cursor.
                t.x = screenPos.x -  65 * clickedUi.transform.localScale.x;
            }
            else
            {
                t.x = screenPos.x + 65 * clickedUi.transform.localScale.x;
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
            // The offset is added after clamping, so a large offset can move the popup beyond
            // ±360.
            t.x += offset.x;
            t.y += offset.y;

            _inst.transform.localPosition = t;

            // Uses the same 0.4-second fade from alpha 0 to 1 as the skill popup.
            UI_Tweener.TweenAlpha(_inst.gameObject, 0.4f, 0f, 1f, null);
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

    public void OnClose()
    {
        A2X.Log("TeamSkillCard :: OnClose");
        Destroy(this.gameObject);
    }
   
    public void SetData(string strMsg)
    {
        m_lblDesc.text = strMsg;
    }
}
