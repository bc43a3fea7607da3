/*
 * Hosts two tabs, an ally picker and a team-skill picker, and keeps only one child dialog's
 * GameObject active at a time. Create spawns the prefab and turns on the toggle named by openType.
 * OK reads the active tab's Default and Select values: an empty or unchanged choice just closes
 * the popup, and a changed one is sent through the child dialog behind a wait spinner. Switching
 * tabs with an unsaved change first asks whether to save it.
 */
using UnityEngine;
using fastJSON;

public class PartyTeamSettingDialog : A2X_PopupBase {
    public UIToggle m_ToggleAllySelect;
    public UIToggle m_ToggleTeamskillSelect;
    public PartyAllySelectDialog m_AllySelectDialog;
    public PartyTeamskillSelectDialog m_TeamskillSelectDialog;

    public static void Create(string openType) {
        string prefabPath = "Prefabs/In_Asset/UI/Party/PartyTeamSettingDialog";
        GameObject go = NGUIScene.AddChild(prefabPath, true);
        PartyTeamSettingDialog script = go.GetComponent<PartyTeamSettingDialog>();

        // Any other openType leaves both toggles as the prefab set them.
        if(openType == "Teamskill") {
            script.m_ToggleTeamskillSelect.value = true;
        }
        else if(openType == "Ally") {
            script.m_ToggleAllySelect.value = true;
        }
    }

    void Awake() {
    }

    public void OnBtnCancel() {
        Destroy(gameObject);
    }

    public void OnBtnOK() {
        if(m_AllySelectDialog.gameObject.activeSelf) {
            // A null selection, or one equal to the default, means nothing changed, so the popup
            // closes without a request.
            if(m_AllySelectDialog.SelectAlly == null || m_AllySelectDialog.DefaultAlly == m_AllySelectDialog.SelectAlly) {
                OnBtnCancel();
                return;
            }
            else {
                SendAllySelect(true);
            }
        }
        else if(m_TeamskillSelectDialog.SelectTeamskill == null || m_TeamskillSelectDialog.DefaultTeamskill == m_TeamskillSelectDialog.SelectTeamskill) {
            OnBtnCancel();
        }
        else {
            SendTeamskillSelect(true);
        }
    }

    /// <summary>
    /// isDestroyObject is true from OK, so a successful save closes the popup; tab switches pass
    /// false so the popup stays open. On failure the popup stays in both cases, and the spinner is
    /// hidden after either outcome.
    /// </summary>
    private void SendAllySelect(bool isDestroyObject) {
        WaitPrgs.show();
        m_AllySelectDialog.SendAllySelect((isSuccess) => {
            if(isSuccess && isDestroyObject) {
                Destroy(gameObject);
            }

            WaitPrgs.hide();
        });
    }

    private void SendTeamskillSelect(bool isDestroyObject) {
        WaitPrgs.show();
        m_TeamskillSelectDialog.SendTeamskillSelect((isSuccess) => {
            if(isSuccess && isDestroyObject) {
                Destroy(gameObject);
            }

            WaitPrgs.hide();
        });
    }

    public void OnToggleAllySelect() {
        if(m_ToggleAllySelect.value) {
            // A selection that is the same reference as the default means no team-skill change is
            // pending, so the tab switches at once.
            if(m_TeamskillSelectDialog.DefaultTeamskill == m_TeamskillSelectDialog.SelectTeamskill) {
                m_AllySelectDialog.gameObject.SetActive(true);
                m_TeamskillSelectDialog.gameObject.SetActive(false);
            }
            else {
                string msg = "선택된 팀스킬이 있습니다. 저장하시겠습니까?";
                // The first callback saves the pending skill without closing and then switches
                // tabs. The second only switches, leaving the unsaved selection in the team-skill
                // dialog.
                PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK, (param) => {
                    SendTeamskillSelect(false);
                    m_AllySelectDialog.gameObject.SetActive(true);
                    m_TeamskillSelectDialog.gameObject.SetActive(false);
                }, (param) => {
                    m_AllySelectDialog.gameObject.SetActive(true);
                    m_TeamskillSelectDialog.gameObject.SetActive(false);
                });
            }
        }
    }

    public void OnToggleTeamskillSelect() {
        if(m_ToggleTeamskillSelect.value) {
            // This mirrors the ally toggle: an unsaved ally change prompts, with a localized
            // message, before the team-skill tab is shown.
            if(m_AllySelectDialog.DefaultAlly == m_AllySelectDialog.SelectAlly) {
                m_TeamskillSelectDialog.gameObject.SetActive(true);
                m_AllySelectDialog.gameObject.SetActive(false);
            }
            else {
                string msg = LM.Tr("KEY_SelectedAlly");
                PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK, (param) => {
                    SendAllySelect(false);
                    m_TeamskillSelectDialog.gameObject.SetActive(true);
                    m_AllySelectDialog.gameObject.SetActive(false);
                }, (param) => {
                    m_TeamskillSelectDialog.gameObject.SetActive(true);
                    m_AllySelectDialog.gameObject.SetActive(false);
                });
            }
        }
    }
}
