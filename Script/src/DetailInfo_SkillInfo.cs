using UnityEngine;
using System.Collections;

/// <summary>
/// Lists an ally's active and passive skills as icons in two grids, keeps one skill selected and
/// shows its details and upgrade state. SetHeroData stops any running rebuild before starting a new
/// coroutine, so only one rebuild fills the grids at a time. The coroutine clears both grids, then
/// adds and repositions the icons, spreading this work over several frames. Afterwards it replays a
/// click on the selected icon, which fills the detail panel and the upgrade button. OnClickSkillUp
/// opens the upgrade popup for the skill that the detail panel shows.
/// </summary>
public class DetailInfo_SkillInfo : MonoBehaviour {

    public UIGrid m_gridActionSkill;
    public UIGrid m_gridPassiveSkill;
    public SkillInfoBase m_skillInfo;
    public UIButton m_btnUpgrade;
    public UILabel m_lblOpenDesc;

    private SkillIcon m_selected;
    private CSkill m_selectedSkill;
    private CAlly m_actor;

    private Coroutine coroutine;

    void Awake () 
    {
    }

    public void UpdateData()
    {
        if (m_actor != null)
        {
            SetHeroData(m_actor);

            RedDotMgr.UpdateRedDot(gameObject);
        }
    }
    public void SetHeroData(CAlly actor)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(SetHeroDataE(actor));
    }

    private IEnumerator SetHeroDataE(CAlly actor)
    {
        // A new actor clears the remembered skill so its first skill gets picked; the same actor
        // keeps the selection by ID across a rebuild.
        if (m_actor != actor)
        {
            m_selectedSkill = null;
            m_actor = actor;
        }
        
        // Waits one frame before clearing the grids and another before adding icons, so the new
        // icons are created in a later frame than the clear.
        yield return null;
        UI_Utill.DestroyAllChild(m_gridActionSkill.gameObject);
        UI_Utill.DestroyAllChild(m_gridPassiveSkill.gameObject);
        m_btnUpgrade.gameObject.SetActive(false);
        yield return null;

        m_gridActionSkill.sorting = UIGrid.Sorting.Alphabetic;
        foreach (var kvp in m_actor.Skill.ActiveSkills)
        {
            CSkill skill = kvp.Value;

            GameObject skillObj = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/ActionSkillIcon");
            skillObj = NGUITools.AddChild(m_gridActionSkill.gameObject, skillObj);
            // Names each icon after its dictionary key, so Alphabetic sorting orders the grid by
            // those keys as text.
            skillObj.name = kvp.Key.ToString();

            ActionSkillIcon sk = skillObj.GetComponent<ActionSkillIcon>();

            UIEventListener.Get(skillObj).onClick += OnClickSkillIcon;

            sk.SetSkill(skill);
            RedDot tRedDot = sk.AddRedDot();
            tRedDot.m_EventType = "my_skill_icon";
            tRedDot.gameObject.transform.localScale = new Vector3(1.45f, 1.45f, 1f);
            tRedDot.UpdateData();

            if (skill.Level == 0)
            {
                sk.SetDefaultLv(skill, m_actor);
            }
            // Skills the actor cannot use yet are shown grayed out.
            if (m_actor.IsSkillActive(skill.SkillInfo))
                UI_Utill.SetGrayScale(skillObj, false);
            else
                UI_Utill.SetGrayScale(skillObj, true);

            // With no remembered skill the first one added is taken, which then blocks later ones;
            // with a remembered skill the icon whose skill has the same ID becomes the selection.
            if (m_selectedSkill == null || m_selectedSkill.ID == skill.ID)
            {
                m_selectedSkill = skill;
                m_selected = sk;
            }
        }
        yield return null;
        m_gridActionSkill.Reposition();

        m_gridPassiveSkill.sorting = UIGrid.Sorting.Alphabetic;
        foreach (var kvp in m_actor.Skill.PassiveSkills)
        {
            CSkill skill = kvp.Value;

            GameObject skillObj = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/SkillIcon");
            skillObj = NGUITools.AddChild(m_gridPassiveSkill.gameObject, skillObj);
            skillObj.name = kvp.Key.ToString();

            SkillIcon sk = skillObj.GetComponent<SkillIcon>();

            UIEventListener.Get(skillObj).onClick += OnClickSkillIcon;

            sk.SetSkill(skill);

            RedDot tRedDot = sk.AddRedDot();
            tRedDot.m_EventType = "my_skill_icon";
            tRedDot.gameObject.transform.localScale = new Vector3(1.45f, 1.45f, 1f);
            tRedDot.UpdateData();

            if (skill.Level == 0)
            {
                sk.SetDefaultLv(skill, m_actor);
            }
            if (m_actor.IsSkillActive(skill.SkillInfo))
                UI_Utill.SetGrayScale(skillObj, false);
            else
                UI_Utill.SetGrayScale(skillObj, true);

            if (m_selectedSkill == null || m_selectedSkill.ID == skill.ID)
            {
                m_selectedSkill = skill;
                m_selected = sk;
            }
        }
        yield return null;
        m_gridPassiveSkill.Reposition();

        // Replaying the click updates the button, description and detail panel for the selected
        // skill.
        if (m_selected != null)
        {
            OnClickSkillIcon(m_selected.gameObject);
        }
    }

    public void OnClickSkillIcon(GameObject kBtn)
    {
        A2X.Log("OnClickSkillIcon " + kBtn.name);
        // ActionSkillIcon is stored in a SkillIcon field, so it is a SkillIcon too and both kinds
        // of icon pass this check.
        SkillIcon sk = kBtn.GetComponent<SkillIcon>();
        if (sk == null)
        {
            return;
        }
        m_btnUpgrade.gameObject.SetActive(true);
        if(m_actor.IsSkillActive(sk.m_skill.SkillInfo))
        {
            m_btnUpgrade.gameObject.SetActive(true);
            m_lblOpenDesc.gameObject.SetActive(false);
            // The button is enabled only when upgrade data exists for the next level and the skill
            // is not at its maximum level; otherwise it is grayed out.
            SkillUpgradeChargeInfo upgradeData = SkillUpgradeChargeData.GetData(sk.m_skill.Level + 1);
            if (upgradeData == null || sk.m_skill.isMaxLv())
            {
                UI_Utill.ButtonEnable(m_btnUpgrade, false, Color.gray);
            }
            else
            {
                UI_Utill.ButtonEnable(m_btnUpgrade, true, UI_Utill.HexToColor("CAB869"));
            }
        }
        else
        {
            m_btnUpgrade.gameObject.SetActive(false);
            m_lblOpenDesc.gameObject.SetActive(true);
            // A locked skill shows the actor grade that opens it instead of the upgrade button.
            m_lblOpenDesc.text = LM.Tr("KEY_SkillOpenDesc", m_actor.GetSkillOpenActorGrade(sk.m_skill.SkillInfo));
        }

        // Clears the highlight on the previous icon before marking the new one.
        if (m_selected != null)
        {
            m_selected.SetSelected(false);
        }

        m_selected = sk;
        m_selectedSkill = sk.m_skill;
        sk.SetSelected(true);
        m_skillInfo.SetData(sk.m_skill, m_actor);
        RedDotMgr.UpdateRedDot(gameObject);
    }

    public void OnClickSkillUp()
    {
        A2X.Log("OnClickSkillUp " );
        if (m_selected == null)
        {
            return;
        }
        // Passes the nearest parent UI base object to the popup along with the skill held by the
        // detail panel.
        A2X_UI_Base ui = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);
        PopSkillUpgrade.Pop(m_skillInfo.m_Skill, m_actor, ui.gameObject);
    }

}
