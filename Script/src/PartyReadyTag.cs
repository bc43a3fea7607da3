/*
 * Ready marker that follows a party actor. Create makes the shared parent once, then one child per
 * actor, each tracked by its own ActorFollowUI, which restarts following whenever the tag is
 * enabled. When nicknames are shown, the sprite is raised by its own height.
 */
using UnityEngine;

public class PartyReadyTag : HasParent<CActor, PartyReadyTag>
{
    public UISprite m_Ready;
    
    CActor m_Target;
    ActorFollowUI m_ActorFollowUI = new ActorFollowUI();

    public static void Create(CActor target)
    {
        if (m_Parent == null)
            CreateParent("PartyReadyTagParent", 41);

        var mt = CreateChild("Prefabs/In_Asset/UI/Party/PartyReadyTag", target);
        mt.m_Target = target;
        mt.m_ActorFollowUI.SetTarget(target, mt);
    }

    private void Awake()
    {
        if (PopGameOptionLobby.showNickName == true)
            m_Ready.transform.localPosition = Vector3.up * (float)m_Ready.height;
    }

    private void OnEnable()
    {
        m_ActorFollowUI.StartFollow();
    }

    
}
