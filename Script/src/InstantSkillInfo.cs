/*
 * Skill tooltip popup. Create builds or reuses the shared instance, works out which UI to layer
 * above, places it beside the cursor and fades it in. PopOpen calls Create only when no instance
 * exists, then fills it through SetData. SetData(id, lv) looks the skill up in SkillData and then
 * in TeamSkillData, fills the title, description, icon and scope sprite from the level effect, and
 * hides the unlock line. The three-argument overload then calls SetOpen with the owner, which
 * shows the unlock grade while the skill is not yet active.
 */
using UnityEngine;

public class InstantSkillInfo : A2X_PopupBase
{
    //팝업의 영역을 구하기 위한 스프라이트
    public UISprite _sprBg;

    public SkillIcon m_SkillIcon;
    public UISprite m_sprFormation;
    public UILabel m_lblTitle;
    public UILabel m_lblDesc;
    public UILabel m_lblOpenDesc;

    [HideInInspector]
    public BaseSkillInfo m_skillInfo;

    public static InstantSkillInfo _inst;
    public static InstantSkillInfo Create(MonoBehaviour clickedUi, GameObject parent = null)
    {
        if(_inst == null)
        {
            _inst = AddUI<InstantSkillInfo>("Prefabs/In_Asset/NGUI/_BaseObj/InstantSkillInfo", true);
        }
        _inst.gameObject.SetActive(true);

        // Without an explicit parent, the nearest A2X_UI_Base above the clicked control becomes
        // the depth reference.
        if (parent == null && clickedUi != null)
        {
            A2X_UI_Base p = UI_Utill.GetComponentToParent<A2X_UI_Base>(clickedUi.gameObject);
            if (p != null)
            {
                parent = p.gameObject;
            }
        }

        if (parent != null)
        {
            UI_Utill.SetPanelDepthUp(parent, _inst.gameObject, 1);
        }

        //좌표 조정
        if (clickedUi != null)
        {
            Vector3 screenPos = Vector3.zero;
            screenPos = UI_Utill.GetMouseScreenPos();

            Vector3 t = _inst.transform.localPosition;

            if (screenPos.x > 0)
            {
                // Uses a fixed 190 as the half-width instead of reading _sprBg.width.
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
                t.y = -backWidthCenter + backHeightCenter;
            }

            _inst.transform.localPosition = t;
            // Fades alpha from 0 to 1 over 0.4 seconds, only when the popup was placed from a
            // click.
            UI_Tweener.TweenAlpha(_inst.gameObject, 0.4f, 0f, 1f, null);
        }
        return _inst;
    }

    public static InstantSkillInfo PopOpen(string id, int Lv, CAlly owner, MonoBehaviour clickedUi)
    {
        if (_inst == null)
        {
            // Create runs here only when _inst is null, so an existing instance keeps its earlier
            // position and depth on later PopOpen calls.
            _inst = Create(clickedUi);
        }

        _inst.gameObject.SetActive(true);

        _inst.SetData(id, Lv, owner);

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
        // Destroys the object; Unity's overloaded null check then treats _inst as null, so the
        // next PopOpen builds a new instance.
        Destroy(this.gameObject);
    }
    public void SetData(string id, int lv, CAlly owner)
    {
        // Order matters: SetData(id, lv) ends by hiding the unlock label, and SetOpen afterwards
        // shows it again for a locked skill.
        SetData(id, lv);

        SetOpen(owner, m_skillInfo);
    }

    void SetOpen(CAlly owner, BaseSkillInfo info)
    {
        // Tests m_skillInfo, so SetData(id, lv) must have resolved a skill before this runs.
        if (owner != null)
        {
            if (owner.IsSkillActive(m_skillInfo))
            {
                m_lblOpenDesc.gameObject.SetActive(false);
            }
            else
            {
                m_lblOpenDesc.gameObject.SetActive(true);
                // The localized template is filled with the grade the owner needs to unlock the
                // skill.
                m_lblOpenDesc.text = LM.Tr("KEY_SkillOpenDesc", new object[] { owner.GetSkillOpenActorGrade(m_skillInfo)});

            }
        }
        else
        {
            m_lblOpenDesc.gameObject.SetActive(false);
        }
    }

    public void SetData(string skillId, int lv)
    {
        m_skillInfo = SkillData.GetData(skillId);

        if(m_skillInfo == null)
        {
            m_skillInfo = TeamSkillData.GetData(skillId);
        }
        // For an unknown id it returns early and leaves the previous skill's labels and the unlock
        // label as they were.
        if (m_skillInfo == null)
        {
            return;
        }

        // The name, description, icon level and scope sprite all come from the effect for the
        // requested level.
        SkillLevelEffect sle = m_skillInfo.GetLevelEffect(lv);

        m_lblTitle.text = sle.Name;
        m_lblDesc.text = sle.Desc;

        m_SkillIcon.SetSkill(m_skillInfo, lv);

        m_sprFormation.spriteName = ScopePatternData.GetScopeIcon(sle);

        m_sprFormation.flip = ScopePatternData.GetScopIconFilpState(sle);

        SetOpen(null, null);
    }
}
