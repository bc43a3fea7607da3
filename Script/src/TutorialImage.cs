/*
 * Pops a tutorial image popup that shows one panel chosen by a type string and, for some types,
 * steps to a second page before closing on tap. Pop stores the new instance in _inst, raises its
 * panel depth above the GUI root and calls SetType. Start and OnDestroy announce the popup's
 * lifetime through the startTutorialImage and destroyedTutorialImage events.
 */
using UnityEngine;

public class TutorialImage : A2X_PopupBase
{
    public GameObject m_imgIntrusion1;
    public GameObject m_imgHelp1;
    public GameObject m_imgHelp2;
    public GameObject m_imgAttribute;
    public GameObject m_imgSkillCancel;
    public GameObject m_imgBattleChat1;
    public GameObject m_imgBattleChat2;

    public GameObject m_imgVoiceDownLoad;
    public GameObject m_imgViewCharacter;

    public GameObject m_imgZoomInOut;

    /// <summary>
    /// Overwritten by each Pop and cleared when the popup is destroyed.
    /// </summary>
    public static TutorialImage _inst;

    public static TutorialImage Pop(string txt)
    {
        _inst = A2X_UI_Base.AddUI<TutorialImage>("Prefabs/In_Asset/NGUI/_BaseObj/TutorialImage");
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, _inst.gameObject, 1);

        _inst.SetType(txt);

        return _inst;
    }

    void Awake()
    {
        UseBackKey = false;

    }
    void Start()
    {
        EventManager.dispatchEvent("startTutorialImage", null);
    }

    /// <summary>
    /// The checks run in this order, so a tap advances help1 to help2, battleChat1 to battleChat2
    /// and attribute to skillCancel; a tap on any other shown page, second pages included, destroys
    /// the popup. Those three types therefore close on the second tap and the rest on the first.
    /// </summary>
    public void OnClick()
    {
        if (m_imgHelp1.gameObject.activeSelf)
        {
            m_imgHelp1.gameObject.SetActive(false);
            m_imgHelp2.gameObject.SetActive(true);
        }
        else if (m_imgBattleChat1.gameObject.activeSelf)
        {
            m_imgBattleChat1.gameObject.SetActive(false);
            m_imgBattleChat2.gameObject.SetActive(true);
        }
        else if (m_imgAttribute.gameObject.activeSelf)
        {
            m_imgAttribute.gameObject.SetActive(false);
            m_imgSkillCancel.gameObject.SetActive(true);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Hides the panels first so that only one is shown; any type not listed, null included, falls
    /// through to the attribute panel.
    /// </summary>
    public void SetType(string type)
    {
        m_imgIntrusion1.gameObject.SetActive(false);
        m_imgHelp1.gameObject.SetActive(false);
        m_imgHelp2.gameObject.SetActive(false);
        m_imgAttribute.gameObject.SetActive(false);
        m_imgBattleChat1.gameObject.SetActive(false);
        m_imgBattleChat2.gameObject.SetActive(false);
        m_imgVoiceDownLoad.gameObject.SetActive(false);
        m_imgViewCharacter.gameObject.SetActive(false);
        m_imgZoomInOut.gameObject.SetActive(false);

        if (type == "intrusion")
        {
            m_imgIntrusion1.gameObject.SetActive(true);
        }
        else if (type == "help")
        {
            m_imgHelp1.gameObject.SetActive(true);
        }
        else if (type == "battleChat")
        {
            m_imgBattleChat1.gameObject.SetActive(true);
        }
        else if (type == "viewCharacter")
        {
            m_imgViewCharacter.gameObject.SetActive(true);
        }
        else if (type == "voiceDownload")
        {
            m_imgVoiceDownLoad.gameObject.SetActive(true);
        }
        else if (type == "zoomInOut")
        {
            m_imgZoomInOut.gameObject.SetActive(true);
        }
        else
        {
            m_imgAttribute.gameObject.SetActive(true);
        }
    }

    protected override void OnDestroy()
    {
		_inst = null;
        base.OnDestroy();
        EventManager.dispatchEvent("destroyedTutorialImage", null);
    }

}
