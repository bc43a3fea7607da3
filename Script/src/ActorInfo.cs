/*
 * Draws a floating panel over an ally. Each frame, Update pins the panel to the actor's head
 * position on screen. SetActor fills the summary and sets the viewer indicator, which
 * CheckViewerSet shows either as an editable toggle or as a read-only sprite on the party's
 * current viewer. A tap cycles three animations and a long press opens a detail popup.
 * OnClickSetView asks the server to make this actor the viewer.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorInfo : MonoBehaviour
{
    private const float m_MaxDragMoveVal = 40f;

    public ActorSimpleInfo m_SimpleInfo;
    public GameObject m_EmptySlot;

    public UIToggle m_togViewChar;
    public UISprite m_sprViewChar;

    private bool m_DraggingEnd = false;
    private float m_DragMoveVal = 0f;

    [HideInInspector]public CAlly m_Actor;

    /// <summary>
    /// Instantiates the ActorInfo prefab under parent and returns its component, so the prefab root
    /// must carry ActorInfo.
    /// </summary>
    public static ActorInfo Create(Transform parent)
    {
        var go = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/PartyManager/ActorInfo", parent);
        return go.GetComponent<ActorInfo>();
    }

    private void Awake()
    {
        // Both indicators start hidden until CheckViewerSet picks the one that applies.
        m_togViewChar.gameObject.SetActive(false);
        m_sprViewChar.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        // Without an actor the panel stays at its last position.
        if (m_Actor == null)
            return;

        var posVec = m_Actor.GetHeadPosToScreen();
        transform.position = posVec;
    }

    /// <summary>
    /// The viewer is the actor whose CHARID equals partyGroup.viewer_id. With isShow true the
    /// toggle is shown and checked only for the viewer. With isShow false the toggle is hidden and
    /// the sprite marks the viewer. With no actor both are hidden and the toggle is cleared.
    /// </summary>
    public void CheckViewerSet(bool isShow)
    {
        if (m_Actor != null)
        {
            if (isShow)
            {
                m_togViewChar.gameObject.SetActive(true);
                m_sprViewChar.gameObject.SetActive(false);

                if (PlayerHeros.partyGroup.viewer_id == m_Actor.Status.CHARID)
                {
                    if (!m_togViewChar.value)
                        m_togViewChar.Set(true);
                }
                else
                {
                    if (m_togViewChar.value)
                        m_togViewChar.Set(false);
                }
            }
            else
            {
                // The hidden toggle is still synced to the viewer, so it is already correct if a
                // later call shows it.
                if (PlayerHeros.partyGroup.viewer_id == m_Actor.Status.CHARID)
                    m_togViewChar.Set(true);
                else
                    m_togViewChar.Set(false);
                m_togViewChar.gameObject.SetActive(false);

                if (PlayerHeros.partyGroup.viewer_id == m_Actor.Status.CHARID)
                    m_sprViewChar.gameObject.SetActive(true);
                else
                    m_sprViewChar.gameObject.SetActive(false);
            }
        }
        else
        {
            m_togViewChar.value = false;
            m_togViewChar.gameObject.SetActive(false);
            m_sprViewChar.gameObject.SetActive(false);
        }
    }

    public void SetActor(CAlly actor)
    {
        m_Actor = actor;
        if (m_Actor != null)
        {
            m_SimpleInfo.SetActorInfo(m_Actor.Status);
            // Starts in read-only mode, where only the sprite marks the viewer.
            CheckViewerSet(false);
        }
    }

    /// <summary>
    /// The list is filled on the first click, and nAniIndex wraps over it. Successive clicks play
    /// attack_01, attack_02, idle_02, then attack_01 again.
    /// </summary>
    int nAniIndex = 0;
    List<string> aniList = new List<string>();

    public void OnClickActor()
    {
        if (m_Actor == null)
            return;

        if(aniList.Count == 0)
        {
            aniList.Add("attack_01");
            aniList.Add("attack_02");
            aniList.Add("idle_02");
        }
        m_Actor.InstantAnimation(aniList[nAniIndex]);
        nAniIndex++;
        if (nAniIndex >= aniList.Count)
            nAniIndex = 0;
    }

    public void OnClickActorLong()
    {
        if (m_Actor == null)
            return;

        // Uses the nearest A2X_UI_Base up the hierarchy as the parent object for the detail popup.
        var pop = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);
        A2X.Log("ActorInfo :: OnClickActorLong");
        PopMyDetailInfo.Pop(m_Actor, pop.gameObject);
    }

    public void OnClickSetView()
    {
        // Acts only while the toggle is checked, so unchecking sends nothing.
        if(m_togViewChar.value)
        {
            // Compares with Player.VisualAllyId rather than partyGroup.viewer_id, and sends no
            // request if this actor is already the visible one.
            if (PlayerHeros.Player.VisualAllyId == m_Actor.Status.CHARID)
                return;

            // Sets the viewer on a clone rather than on PlayerHeros.partyGroup itself. When rcode
            // is 0, MyInfo refreshes the current view character.
            var newGroup = PlayerHeros.partyGroup.Clone();
            newGroup.viewer_id = m_Actor.Status.CHARID;
            PopMyInfoTeamSetting.SendCurGroupInfo(newGroup, (rcode) =>
            {
                if (rcode == 0)
                {
                    MyInfo.m_Instance.SetCurrViewChar();
                }
            });
        } 
    }
}
