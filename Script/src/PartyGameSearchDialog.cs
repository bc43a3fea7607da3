/*
 * Matchmaking wait popup: a dummy object circles a centre point while a party match is searched.
 * Cancelling unregisters from matching and closes the popup once the server confirms.
 * OnPartySearchComplete joins the matched room, blocks any further cancel, starts a fade, and
 * closes the popup.
 */
using fastJSON;
using System.Collections;
using UnityEngine;

public class PartyGameSearchDialog : A2X_PopupBase
{
    public GameObject m_RotDummy;
    [TooltipAttribute("1초에 회전하는 수")]
    [Range(0, 3)]
    public float m_RotSpeed;
    [TooltipAttribute("반지름")]
    [Range(0, 99)]
    public float m_Radius;
    public GameObject m_CancelButton;

    private float m_RotAngle;

    public static PartyGameSearchDialog Create()
    {
        var prefabPath = "Prefabs/In_Asset/UI/Party/PartyGameSearchDialog";
        var go = NGUIScene.AddChild(prefabPath, true);
        return go.GetComponent<PartyGameSearchDialog>();
    }

    private bool m_SearchingComplete;
    private void Awake()
    {
        
    }

    private void Update()
    {
        var initPos = Vector3.up * m_Radius;
        // m_RotSpeed is full turns per second: at 0.5 and a frame time of 0.02 s the angle grows
        // by 3.6°. The angle wraps once it passes 360, so 358 + 3.6 becomes 1.6.
        m_RotAngle += (360) * m_RotSpeed * Time.deltaTime;
        if (m_RotAngle > 360)
        {
            m_RotAngle %= 360;
        }
        m_RotDummy.transform.localPosition = Quaternion.AngleAxis(m_RotAngle, Vector3.forward) * Vector3.up * m_Radius;
    }

    public override void OnClosePopup()
    {
        // 취소 버튼 사용시
        OnBackKey();
    }

    void OnBackKey()
    {
        // The cancel button's collider doubles as a guard: while a cancel request is pending it is
        // disabled, and the back key is ignored.
        var col = m_CancelButton.GetComponent<BoxCollider>();
        if (!col.enabled)
            return;

        OnBtnCancel();
    }

    #region events
    public void OnBtnCancel()
    {
        if (m_SearchingComplete)
            return;
        var col = m_CancelButton.GetComponent<BoxCollider>();
        // Disabled before the request so repeated taps or back-key presses cannot send a second
        // cancel.
        col.enabled = false;
        
        ClientNet.webSocket.REQ_PartyUnRegMatching((rcode, data) =>
        {
            if (rcode == 0)
            {
                // 매치 취소 완료
                GameObject.Destroy(this.gameObject);
            }
            else
            {
                // 매치 취소 실패
            }   
        });
    }

    public void OnPartySearchComplete(JsonData data)
    {
        MonoSingleton<PartyGameManager>.instance.JoinPartyRoom(data);
        // Set so that a cancel arriving after the match is found does nothing.
        m_SearchingComplete = true;
        // The fade runs WaitPartyRoom, which hides the lobby UI and waits for the party room
        // scene.
        AutoFade.StarDelayFade(0, 0.15f, 0.15f, Color.black, WaitPartyRoom, null);
        GameObject.Destroy(this.gameObject);
    }
    #endregion

    private System.Collections.IEnumerator WaitPartyRoom()
    {
        UI_Utill.Destroy<PartyDungeonInfoDialog>(true);
        UI_Utill.Destroy<PopPartyField>(true);
        UI_Utill.Destroy<PopOpenField>(true);

        Label_Nickname.Show(PopGameOptionLobby.showNickName);
        LobbyUIPanel.SetVisible(false);
        PlayerControlManager.SetMainCameraEnable(false);
        PartyRoomScene.ExistCheckAndAction();
        while (PartyRoomScene.Instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    
}
