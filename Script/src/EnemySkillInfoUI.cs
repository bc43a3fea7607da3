/*
 * Adds a divider line under a skill row that follows the height of the description, but never sits
 * above its position in the prefab.
 */
using UnityEngine;


public class EnemySkillInfoUI : SimpleSkillInfoUI
{
    public UISprite m_Line;

    private Vector3 m_LineDefaultPos;

    void Awake()
    {
        // The prefab position is recorded before any anchor update moves the line.
        m_LineDefaultPos = m_Line.transform.localPosition;
    }

    public override void SetData(string skill, int level)
    {
        base.SetData(skill, level);
    }

    public void ShowLine()
    {
        // The description's anchors are updated first, so the line's anchors are computed from the
        // current description size.
        m_SkillDesc.UpdateAnchors();
        m_Line.gameObject.SetActive(true);
        m_Line.ResetAndUpdateAnchors();

        // If a short description pulls the line above its prefab spot, the anchors are cleared so
        // the line stays fixed at the recorded position.
        if (m_Line.transform.localPosition.y > m_LineDefaultPos.y)
        {
            m_Line.topAnchor.target = null;
            m_Line.bottomAnchor.target = null;
            m_Line.transform.localPosition = m_LineDefaultPos;
        }
    }

}
