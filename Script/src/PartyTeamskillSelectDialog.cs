/*
 * Lists every owned team skill in a recycling list view and tracks two references: the skill saved
 * for the party group (Default) and the one the player has highlighted (Select). Awake fills the
 * list and marks the group's current skill. Clicks on cards move a shared highlight marker and
 * update Select. SendTeamskillSelect saves Select to the server, writes it into the party group,
 * broadcasts the change, and only then makes it the new Default, so the parent dialog can compare
 * the two to detect unsaved edits.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using fastJSON;

public class PartyTeamskillSelectDialog : MonoBehaviour {
    public GameObject m_SelectUI;
    public CUIListView m_ListView;
    public GameObject m_TeamskillCardTemplate;

    private List<TeamSkill> m_Teamskills = new List<TeamSkill>();
    private TeamSkill m_SelectTeamskill;
    private TeamSkill m_DefaultTeamskill;

    public TeamSkill SelectTeamskill {
        get {
            return m_SelectTeamskill;
        }
    }

    public TeamSkill DefaultTeamskill {
        get {
            return m_DefaultTeamskill;
        }
    }

    void Awake() {
        m_SelectUI.SetActive(false);
        m_TeamskillCardTemplate.SetActive(false);
        m_ListView.OnGetItemCount = OnGetItemCount;
        m_ListView.OnUpdateItem = OnUpdateItem;

        foreach(var teamSkill in PlayerTeamSkillList.TeamSKillList_Dic.Values) {
            m_Teamskills.Add(teamSkill);
        }

        // Init must run after the callbacks and m_Teamskills are set, because the list view asks
        // them for its item count and content.
        m_ListView.Init(-1);

        TeamSkill curTeamskill = PlayerTeamSkillList.GetTeamSkill(PlayerPartyManager.PartyGameGroup.team_skill_id);
        // SelectSkill only finds cards that are already built and active. The two assignments
        // below then set both references to the group's skill whether or not its card was found.
        SelectSkill(curTeamskill);
        m_DefaultTeamskill = curTeamskill;
        m_SelectTeamskill = m_DefaultTeamskill;
    }

    private int OnGetItemCount() {
        return m_Teamskills.Count;
    }

    private void OnUpdateItem(int index, GameObject go) {
        TeamSkill teamSkill = m_Teamskills[index];
        TeamSkillCard teamSkillCard = go.GetComponent<TeamSkillCard>();
        teamSkillCard.SetData(teamSkill);
        teamSkillCard.On_ClickEvent = OnClick;
        UIDragScrollView scrollView = go.GetComponent<UIDragScrollView>();
        scrollView.enabled = true;

        // Cards are reused as the list scrolls, so the marker is moved back onto whichever card
        // now shows the selected skill.
        if(teamSkill == m_SelectTeamskill) {
            ShowSelectUI(teamSkillCard);
        }
    }

    public void SelectSkill(TeamSkill skill) {
        OnClick(skill);
    }

    private void OnClick(TeamSkill clickTeamskill) {
        // Only live, active cards are searched. Clicking a skill whose card is not among them
        // leaves the selection unchanged.
        foreach(var listVewItem in m_ListView.CurList) {
            if(listVewItem.m_GameObject == null || !listVewItem.m_GameObject.activeSelf) {
                continue;
            }

            TeamSkillCard teamSkillCard = listVewItem.m_GameObject.GetComponent<TeamSkillCard>();
            if(teamSkillCard.m_teamSkill == clickTeamskill) {
                ShowSelectUI(teamSkillCard);
                m_SelectTeamskill = clickTeamskill;
                break;
            }
        }
    }

    public void ShowSelectUI(TeamSkillCard card) {
        m_SelectUI.SetActive(true);
        m_SelectUI.transform.position = card.transform.position;
    }

    /// <summary>
    /// Assumes SelectTeamskill is not null. team_skill_id is written after the first request
    /// succeeds but before the broadcast, so a failed broadcast leaves the group at the new id
    /// while DefaultTeamskill keeps the old skill. The callback gets true only when both steps
    /// succeed.
    /// </summary>
    public void SendTeamskillSelect(Action<bool> callback) {
        ClientNet.webServer.REQ_SkillSelectTeam(100, m_SelectTeamskill.Id, (rcode, data) => {
            if(rcode == 0) {
                PlayerPartyManager.PartyGameGroup.team_skill_id = m_SelectTeamskill.Id;

                MonoSingleton<PartyGameManager>.instance.REQ_PartyTeamskillChange((rcodeBroadCast, dataBroadCast) => {
                    if(rcodeBroadCast == 0) {
                        m_DefaultTeamskill = m_SelectTeamskill;

                        if(callback != null) {
                            callback(true);
                        }
                    }
                    else {
                        ClientNet.popErrorMsgBox(rcodeBroadCast);

                        if(callback != null) {
                            callback(false);
                        }
                    }
                });

            }
            else {
                ClientNet.popErrorMsgBox(rcode);
                if(callback != null) {
                    callback(false);
                }
            }
        });
    }
}
