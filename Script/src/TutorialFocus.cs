/*
 * Drives a tutorial highlight overlay made of a dimmed sprite with a cut-out sized to the target,
 * plus description labels and arrows, all positioned around m_notiRoot. The SetFocus overloads
 * place m_notiRoot on a UI object, a widget, an NGUI position or a 3D object. The overloads that
 * take a GameObject or widget also hook this component's delegates onto the target's button, so a
 * tap reaches OnClick, OnLongClick or OnUnClick. OnClick restores and unhooks the target through
 * RestoreOrgBtn and then dispatches clickedTutorialFocus. Callers get the single instance through
 * Get and call a SetFocus overload before SetDesc and SetArrow, because every SetFocus hides the
 * labels and arrows again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialFocus : A2X_UI_Base
{
    public GameObject m_NoticeDot;
    public GameObject m_notiRoot;
    public UISprite m_DimmedSpr;
    public UILabel m_lblDescUp;
    public UILabel m_lblDescBottom;
    public UILabel m_lblDescLeft;
    public UILabel m_lblDescRight;
    public UIWidget m_wdgSize;
    public UIPanel m_imgPanel;
    public GameObject m_sprArrowUp;
    public GameObject m_sprArrowLeft;
    public UIButtonLongClick m_btnTouch;

    /// <summary>
    /// Set only by SetFocus3dObject, and every other SetFocus overload clears it; while it is
    /// non-null, Update moves m_notiRoot onto that object every frame.
    /// </summary>
    private GameObject m_3dFocusTarget = null;
    private float m_yOffset = 0;

    private EventDelegate m_ClickDelegate;
    private EventDelegate m_LongClickDelegate;
    private EventDelegate m_UnClickDelegate;

    /// <summary>
    /// The focused object, its hooked button and, only when set by SetFocusOld, its former parent;
    /// RestoreOrgBtn uses all three and then clears them.
    /// </summary>
    private GameObject m_Original = null;
    private UIButton m_OriginalBtn = null;
    private Transform m_OriginalParent = null;
    /// <summary>
    /// Remembers each description label's first-seen local x, so every SetDesc call shifts the
    /// label from the same base instead of adding to an earlier shift.
    /// </summary>
    private Dictionary<UILabel, float> m_DescBaseX = new Dictionary<UILabel, float>();

    /// <summary>
    /// Cached by Get and cleared in OnDestroy, so the first Get after destruction loads the prefab
    /// again.
    /// </summary>
    private static TutorialFocus g_Instance = null;
    
    void Awake()
    {
        UseBackKey = false;
        // Each delegate is created once so that the same instance added to a button's event lists
        // can later be removed by reference in RestoreOrgBtn.
        m_ClickDelegate = new EventDelegate(this.OnClick);
        m_LongClickDelegate = new EventDelegate(this.OnLongClick);
        m_UnClickDelegate = new EventDelegate(this.OnUnClick);
    }
    protected override void OnDestroy()
    {
		g_Instance = null;
        RestoreOrgBtn();
    }
    /// <summary>
    /// Undoes a focus: moves the focused object back under its saved parent while keeping its world
    /// position, detaches the delegates from the hooked button and clears the three references.
    /// With no focused object it does nothing, so repeated calls have no further effect.
    /// </summary>
    void RestoreOrgBtn()
    {
        if (m_Original != null)
        {
            if (m_OriginalParent != null)
            {
                Vector3 org = m_Original.transform.position;
                m_Original.transform.parent = m_OriginalParent;
                m_Original.transform.position = org;
            }
            // UIButtonLongClick is stored in a UIButton field, so it derives from UIButton and
            // must be tested first; otherwise only onClick would be unhooked and the long-click
            // and un-click delegates would stay attached.
            if (m_OriginalBtn is UIButtonLongClick)
            {
                (m_OriginalBtn as UIButtonLongClick).onClick.Remove(m_ClickDelegate);
                (m_OriginalBtn as UIButtonLongClick).onLongClick.Remove(m_LongClickDelegate);
                (m_OriginalBtn as UIButtonLongClick).onUnClick.Remove(m_UnClickDelegate);
            }
            else if (m_OriginalBtn is UIButton)
            {
                (m_OriginalBtn as UIButton).onClick.Remove(m_ClickDelegate);
            }
            m_Original = null;
            m_OriginalBtn = null;
            m_OriginalParent = null;
        }
    }

    public static TutorialFocus Get()
    {
        if (g_Instance != null)
			return g_Instance;

        var go = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/_BaseObj/TutorialFocus");
        g_Instance = go.GetComponent<TutorialFocus>();

		return g_Instance;
    }

    public void OnClick()
    {
        A2X.Log("OnClick");

        // Holding Left Control during the click toggles TutorialManager._autoClickForTest.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            TutorialManager._autoClickForTest = !TutorialManager._autoClickForTest;
        }

        // Restoring before the event is dispatched means listeners find the target back under its
        // own parent with no tutorial delegates attached.
        RestoreOrgBtn();

        EventManager.dispatchEvent("clickedTutorialFocus", null);
    }

    public void OnLongClick()
    {
        A2X.Log("OnLongClick");

        // Moves the object back under its former parent without keeping its world position, and
        // leaves the delegates hooked and the references set, so a later OnClick or RestoreOrgBtn
        // still does the full cleanup.
        if (m_Original && m_OriginalParent != null)
        {
            m_Original.transform.parent = m_OriginalParent;
        }
        EventManager.dispatchEvent("longClickedTutorialFocus", null);
    }
    public void OnUnClick()
    {
        A2X.Log("OnUnClick");
    }

    /// <summary>
    /// Works like SetFocus(GameObject), but it also moves the target under m_notiRoot, keeping its
    /// world position, and records the former parent so RestoreOrgBtn can put it back.
    /// </summary>
    public void SetFocusOld(GameObject kObj,float yOffset = 0)
    {
        m_3dFocusTarget = null;
        m_Original = kObj;

        var pos = UI_Utill.GetCenter(m_Original);
        m_notiRoot.transform.position = pos;

        var org = m_Original.transform.position;
        m_OriginalParent = m_Original.transform.parent;
        m_Original.transform.parent = m_notiRoot.transform;
        m_Original.transform.position = org;

        //font bling problem
        m_Original.SetActive(false);
        m_Original.SetActive(true);

        var loc = m_Original.transform.localPosition;

        UIButtonLongClick btnLong = m_Original.GetComponentInChildren<UIButtonLongClick>();
        UIButton btn = m_Original.GetComponentInChildren<UIButton>();

        // A long-click button takes priority over a plain one. When the target has either, the
        // overlay's touch collider is turned off so that taps reach the target's button; without a
        // button the collider is switched on and takes the tap itself.
        if (btnLong)
        {
            EnableButtonCollider(false);
            btnLong.onClick.Add(m_ClickDelegate);
            btnLong.onLongClick.Add(m_LongClickDelegate);
            btnLong.onUnClick.Add(m_UnClickDelegate);
            m_OriginalBtn = btnLong;
        }
        else if (btn)
        {
            EnableButtonCollider(false);
            btn.onClick.Add(m_ClickDelegate);
            m_OriginalBtn = btn;
        }
        else
        {
            EnableButtonCollider(true);
        }

        SetDimmed(true);

        UIWidget orgWidget = m_Original.GetComponent<UIWidget>();

        // With a widget, the cut-out copies its pivot and size, so a 200x80 widget gives a 200x80
        // hole; without one, a centred 120x120 hole is used.
        if (orgWidget != null)
        {
            m_notiRoot.GetComponent<UIWidget>().pivot = orgWidget.pivot;

            m_wdgSize.width = orgWidget.width;
            m_wdgSize.height = orgWidget.height;
            m_DimmedSpr.CutSize = new Vector2(orgWidget.width, orgWidget.height);
        }
        else
        {
            m_notiRoot.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
            m_DimmedSpr.CutSize = new Vector2(120, 120);
        }

        m_lblDescUp.gameObject.SetActive(false);
        m_lblDescBottom.gameObject.SetActive(false);
        m_lblDescRight.gameObject.SetActive(false);
        m_lblDescLeft.gameObject.SetActive(false);

        m_sprArrowUp.gameObject.SetActive(false);
        m_sprArrowLeft.gameObject.SetActive(false);

    }
    /// <summary>
    /// Highlights a UI object where it stands, without reparenting it, and leaves m_OriginalParent
    /// alone; button hooking and cut-out sizing follow the same rules as SetFocusOld.
    /// </summary>
    public void SetFocus(GameObject kObj, float yOffset = 0)
    {
        m_3dFocusTarget = null;
        m_Original = kObj;

        var pos = UI_Utill.GetCenter(m_Original);
        m_notiRoot.transform.position = pos;

        UIButtonLongClick btnLong = m_Original.GetComponentInChildren<UIButtonLongClick>();
        UIButton btn = m_Original.GetComponentInChildren<UIButton>();

        if (btnLong)
        {
            EnableButtonCollider(false);
            btnLong.onClick.Add(m_ClickDelegate);
            btnLong.onLongClick.Add(m_LongClickDelegate);
            btnLong.onUnClick.Add(m_UnClickDelegate);
            m_OriginalBtn = btnLong;
        }
        else if (btn)
        {
            EnableButtonCollider(false);
            btn.onClick.Add(m_ClickDelegate);
            m_OriginalBtn = btn;
        }
        else
        {
            EnableButtonCollider(true);
        }

        SetDimmed(true);

        UIWidget orgWidget = m_Original.GetComponent<UIWidget>();

        if (orgWidget != null)
        {
            m_notiRoot.GetComponent<UIWidget>().pivot = orgWidget.pivot;

            m_wdgSize.width = orgWidget.width;
            m_wdgSize.height = orgWidget.height;
            m_DimmedSpr.CutSize = new Vector2(orgWidget.width, orgWidget.height);
        }
        else
        {
            m_notiRoot.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
            m_DimmedSpr.CutSize = new Vector2(120, 120);
        }

        m_lblDescUp.gameObject.SetActive(false);
        m_lblDescBottom.gameObject.SetActive(false);
        m_lblDescRight.gameObject.SetActive(false);
        m_lblDescLeft.gameObject.SetActive(false);

        m_sprArrowUp.gameObject.SetActive(false);
        m_sprArrowLeft.gameObject.SetActive(false);

    }
    /// <summary>
    /// Marks a plain NGUI local position with no dimming and no target object, so no button is
    /// hooked and the touch collider keeps its current state.
    /// </summary>
    public void SetFocus(Vector3 nguiPos, float yOffset = 0)
    {
        m_3dFocusTarget = null;
        gameObject.SetActive(true);

        SetDimmed(false);
        gameObject.SetActive(true);

        m_notiRoot.transform.localPosition = nguiPos;

        m_lblDescUp.gameObject.SetActive(false);
        m_lblDescBottom.gameObject.SetActive(false);
        m_lblDescRight.gameObject.SetActive(false);
        m_lblDescLeft.gameObject.SetActive(false);

        m_sprArrowUp.gameObject.SetActive(false);
        m_sprArrowLeft.gameObject.SetActive(false);
    }
    /// <summary>
    /// Unlike the GameObject overloads, this does not set a cut-out size on m_DimmedSpr. It makes
    /// sure the widget has its own UIPanel, sets that panel and m_imgPanel to sorting order 1, and
    /// returns the panel to the caller.
    /// </summary>
    public UIPanel SetFocus(UIWidget wg)
    {
        m_3dFocusTarget = null;
        m_Original = wg.gameObject;
        gameObject.SetActive(true);

        SetDimmed(true);
        gameObject.SetActive(true);

        //Centering widget 
        var pos = UI_Utill.GetCenter(wg.gameObject);
        m_notiRoot.transform.position = pos;

        m_notiRoot.GetComponent<UIWidget>().pivot = wg.pivot;

        m_wdgSize.width = wg.width;
        m_wdgSize.height = wg.height;

        //Add UI Panel
        UIPanel panel = wg.gameObject.GetComponent<UIPanel>();
        if (panel == null)
        {
            panel = wg.gameObject.AddComponent<UIPanel>();
        }
        panel.sortingOrder = 1;
        m_imgPanel.sortingOrder = 1;

        UIButtonLongClick btnLongCon = wg.gameObject.GetComponentInChildren<UIButtonLongClick>();
        UIButton btnCon = wg.gameObject.GetComponentInChildren<UIButton>();

        if (btnLongCon)
        {
            EnableButtonCollider(false);
            btnLongCon.onClick.Add(m_ClickDelegate);
            btnLongCon.onLongClick.Add(m_LongClickDelegate);
            btnLongCon.onUnClick.Add(m_UnClickDelegate);
            m_OriginalBtn = btnLongCon;
        }
        else if (btnCon)
        {
            EnableButtonCollider(false);
            btnCon.onClick.Add(m_ClickDelegate);
            m_OriginalBtn = btnCon;
        }
        else
        {
            EnableButtonCollider(true);
        }

        m_lblDescUp.gameObject.SetActive(false);
        m_lblDescBottom.gameObject.SetActive(false);
        m_lblDescRight.gameObject.SetActive(false);
        m_lblDescLeft.gameObject.SetActive(false);

        m_sprArrowUp.gameObject.SetActive(false);
        m_sprArrowLeft.gameObject.SetActive(false);

        return panel;
    }
    /// <summary>
    /// Follows a world-space object through Update. The target and offset are recorded only when
    /// Camera.main exists, and Update is called right away so the marker is placed in this frame.
    /// </summary>
    public void SetFocus3dObject(GameObject aObj, float yOffset)
    {
        SetDimmed(false);

        var pos = Vector3.zero;
        var camera = Camera.main;
        if (camera)
        {
            m_yOffset = yOffset;
            m_3dFocusTarget = aObj;

            Update();
        }

        m_lblDescUp.gameObject.SetActive(false);
        m_lblDescBottom.gameObject.SetActive(false);
        m_lblDescRight.gameObject.SetActive(false);
        m_lblDescLeft.gameObject.SetActive(false);


        m_sprArrowUp.gameObject.SetActive(false);
        m_sprArrowLeft.gameObject.SetActive(false);
    }

    /// <summary>
    /// Projects the target's world position through UI_Utill.WorldToLocalPoint, sets z to zero,
    /// converts the point into this overlay's local space and adds m_yOffset; with an identity
    /// overlay transform, a projected y of 100 and an offset of 50 put m_notiRoot at local y 150.
    /// Each frame it also reparents the overlay under the UI root.
    /// </summary>
    void Update()
    {
        if (m_3dFocusTarget == null)
        {
            return;
        }

        var camera = Camera.main;
        if (camera != null)
        {
            //position
            var orgPos = m_3dFocusTarget.transform.position;
            var canvasPos = UI_Utill.WorldToLocalPoint(orgPos);
            canvasPos.z = 0;

            canvasPos = transform.worldToLocalMatrix.MultiplyPoint3x4(canvasPos);
            //offset
            canvasPos.y += m_yOffset;

            transform.parent = NGUIScene.GetUIRoot().transform;
            m_notiRoot.transform.localPosition = canvasPos;
            m_notiRoot.transform.localScale = Vector3.one;
        }
    }

    public void SetDimmed(bool dimmed)
    {
        m_DimmedSpr.gameObject.SetActive(dimmed);
    }

    /// <summary>
    /// Hides all four labels first, so text for which IsNullOrEmpty is true leaves none of them
    /// shown; otherwise exactly one label is picked by where the focus lies.
    /// </summary>
    public void SetDesc(string txt, bool isVertical = true)
    {
        m_lblDescUp.gameObject.SetActive(false);
        m_lblDescBottom.gameObject.SetActive(false);
        m_lblDescRight.gameObject.SetActive(false);
        m_lblDescLeft.gameObject.SetActive(false);

        if (!txt.IsNullOrEmpty())
        {
            if (isVertical)
            {
                Matrix4x4 worldToCurCanvasMat = transform.worldToLocalMatrix;
                var newPos = m_notiRoot.transform.position;
                newPos = worldToCurCanvasMat.MultiplyPoint3x4(newPos);

                UILabel lbl = null;
                // A focus in the upper half (positive y in overlay space) gets the label below it;
                // any other focus gets the label above.
                if (newPos.y > 0)
                {
                    lbl = m_lblDescBottom;
                    m_lblDescUp.gameObject.SetActive(false);
                }
                else
                {
                    lbl = m_lblDescUp;
                    m_lblDescBottom.gameObject.SetActive(false);
                }

                lbl.gameObject.SetActive(true);

                // desc move
                lbl.text = txt;


                // Vertical labels are pushed back inside ±640, keeping a 20-unit margin. For
                // example, a printed width of 300 gives descX 150; with the focus at x 550, limitR
                // is 720, so the label moves 80 left of its cached base x, while limitL is 380 and
                // needs no change.
                float SIDE = 640.0f;
                float protect = 20;

                float descX = lbl.printedSize.x / 2;
                float limitR = newPos.x + descX + protect;
                float limitL = newPos.x - descX - protect;


                float baseX;
                if (!m_DescBaseX.TryGetValue(lbl, out baseX))
                {
                    baseX = lbl.transform.localPosition.x;
                    m_DescBaseX[lbl] = baseX;
                }
                Vector3 localPos = lbl.transform.localPosition;
                localPos.x = baseX;

                if (limitR > SIDE)
                {
                    localPos.x += (SIDE - limitR);
                }
                if (limitL < -SIDE)
                {
                    localPos.x -= (SIDE + limitL);
                }

                lbl.transform.localPosition = localPos;
            }
            else
            {
                Matrix4x4 worldToCurCanvasMat = transform.worldToLocalMatrix;
                var newPos = m_notiRoot.transform.position;
                newPos = worldToCurCanvasMat.MultiplyPoint3x4(newPos);

                UILabel lbl = null;
                // A focus on the right half gets the left label and any other focus gets the right
                // one; horizontal labels are never clamped.
                if (newPos.x > 0)
                {
                    lbl = m_lblDescLeft;
                    m_lblDescRight.gameObject.SetActive(false);
                }
                else
                {
                    lbl = m_lblDescRight;
                    m_lblDescLeft.gameObject.SetActive(false);
                }

                lbl.gameObject.SetActive(true);

                // desc move
                lbl.text = txt;
            }
        }
    }

    /// <summary>
    /// The up and left arrows are toggled independently; only the left arrow's width can be set,
    /// and only when size is positive.
    /// </summary>
    public void SetArrow(bool isEnable, bool isUp, int size = -1)
    {
        if (isUp)
        {
            m_sprArrowUp.gameObject.SetActive(isEnable);
        }
        else
        {
            m_sprArrowLeft.gameObject.SetActive(isEnable);

            if (size > 0)
            {
                m_sprArrowLeft.GetComponent<UIWidget>().width = size;
            }
        }
    }

    /// <summary>
    /// Rotates the up arrow about z by the given degrees and sets its widget height to the given
    /// length.
    /// </summary>
    public void SetUpArrowTrasform(float rotate, int length)
    {
        m_sprArrowUp.transform.rotation = Quaternion.Euler(0, 0, rotate);
        m_sprArrowUp.GetComponent<UIWidget>().height = length;
    }

    public void EnableButtonCollider(bool isEnable)
    {
        BoxCollider col = m_btnTouch.GetComponent<BoxCollider>();
        col.enabled = isEnable;
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Simulates a tap by sending OnClick to each UIButton under the focused object and then to
    /// m_btnTouch; objects without an OnClick method are skipped. A focused object must be set.
    /// </summary>
    public void RaiseClickEvent()
    {
        UIButton[] btns = m_Original.GetComponentsInChildren<UIButton>();
        foreach (var btn in btns)
        {
            btn.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        }

        m_btnTouch.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

}
