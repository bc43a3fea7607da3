/*
 * Shows a confirmation popup for opening a team skill and, on OK, asks the server to open it. Pop
 * creates the popup, layers it above goUnder or the GUI root, and fills it through SetData.
 * SetData shows the level-1 icon and description, plus how many of the first open material are
 * needed and owned. OnClickOk sends the request and, on success, records the skill at level 1,
 * refreshes any open team-setting skill list and closes the popup.
 */
using System;
using System.Linq;
using UnityEngine;
using Dalsanex.Net.Constants;
using fastJSON;

public class PopTeamSkillConfirm : A2X_PopupBase {

    public TeamSkillIcon m_icon;
    public MaterialIcon m_matIcon;
    public UILabel m_lblDesc;
    public UILabel m_lblMatNeed;
    public UILabel m_lblMatOwn;

    TeamSkillInfo m_skillInfo;

    public static PopTeamSkillConfirm Pop(TeamSkillInfo skill, MonoBehaviour goUnder=null)
    {
        PopTeamSkillConfirm pop = AddUI<PopTeamSkillConfirm>("Prefabs/In_Asset/NGUI/Lobby/PopTeamSkillConfirm", true);
    
        if (goUnder != null)
        {
            UI_Utill.SetPanelDepthUp(goUnder.gameObject, pop.gameObject);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
        }

        pop.SetData(skill);
        return pop;
    }

    void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetData(TeamSkillInfo skill)
    {
        m_skillInfo = skill;

        m_icon.SetSkill(m_skillInfo, 1);

        SkillLevelEffect effectInfo = m_skillInfo.GetLevelEffect(1);
        m_lblDesc.text = effectInfo.Desc;

        int ownedCount=0;
        int needsCount=0;
        // Only the first material is shown or counted, and a list longer than one is logged as an
        // error. With no materials, both counts stay 0 and the material icon is not set.
        if (m_skillInfo.OpenMaterials.Count > 0)
        {
            if (m_skillInfo.OpenMaterials.Count > 1)
            {
                A2X.LogError("skillInfo.OpenMaterials.Count == 1"+m_skillInfo.OpenMaterials.Count);
            }

           needsCount = m_skillInfo.OpenMaterials[0].Count;
            InvenItem ownedItem = PlayerInventory.GetItemByID(m_skillInfo.OpenMaterials[0].Id);
            // A material that is not in the inventory counts as 0 owned.
            if (ownedItem != null)
            {
                ownedCount = ownedItem.Count;
            }

            MaterialInfo mat= GameData_EX<MaterialData, MaterialInfo>.GetData(m_skillInfo.OpenMaterials[0].Id);
            m_matIcon.SetData(mat, 0);
        }


        m_lblMatOwn.text = LM.Tr("KEY_OwnMsg", ownedCount);
        m_lblMatNeed.text = LM.Tr("KEY_UseMsg", needsCount);
    }

    public void OnClickOk()
    {
        ClientNet.webServer.REQ_SkillOpenTeam(m_skillInfo.Id, (rcode, data) =>
        {
            // On a nonzero result code the popup stays open and nothing local changes.
            if (rcode != 0)
            {
                return;
            }

            UI_Utill.MakeDeleteItemList(data, true);

            // Records the skill at level 1, the same level that SetData displayed, after the reply
            // data has been handled.
            PlayerTeamSkillList.AddTeamSkill(m_skillInfo.Id, 1);
            PopMyInfoTeamSetting popTeam = UI_Utill.GetComponentFromRoot<PopMyInfoTeamSetting>();
            if (popTeam != null)
            {
                popTeam.m_SkillList.SetData();
            }

            OnClosePopup();
        });
    }
}
