/*
 * Rune warning icon above a party actor, built like the ready tag. A shared parent is made once,
 * then one child per actor follows its actor through its own ActorFollowUI from each enable. When
 * nicknames are shown, the icon is raised by its own height.
 */
using UnityEngine;

public class PartyRuneWarningTag : HasParent<CActor, PartyRuneWarningTag>
{
    public UISprite m_Icon;
    
    CActor m_Target;
    ActorFollowUI m_ActorFollowUI = new ActorFollowUI();

    public static void Create(CActor target)
    {
        if (m_Parent == null)
            CreateParent("PartyRuneWarningTagParent", 41);

        var mt = CreateChild("Prefabs/In_Asset/UI/Party/PartyRuneWarningTag", target);
        mt.m_Target = target;
        mt.m_ActorFollowUI.SetTarget(target, mt);
    }

    private void Awake()
    {
        if (PopGameOptionLobby.showNickName == true)
            m_Icon.transform.localPosition = Vector3.up * (float)m_Icon.height;
    }

    private void OnEnable()
    {
        m_ActorFollowUI.StartFollow();
    }

    
}
