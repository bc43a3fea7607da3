/*
 * Tag for a party map entry that shows a monster icon and a field name. A closed entry is grayed
 * out and shrunk to 90 percent, while an open one keeps its current scale.
 */
using UnityEngine;

public class PartyMapBossTag : MonoBehaviour
{
    public MonIcon m_Icon;
    public UILabel m_MapName;

    public static PartyMapBossTag Create(Transform parent)
    {
        GameObject go = NGUIScene.AddChild("Prefabs/In_Asset/UI/Party/PartyMapBossTag", parent);
        PartyMapBossTag ptb = go.GetComponent<PartyMapBossTag>();

        return ptb;
    }
    public void SetData(string monId, string fieldName, bool isOpen)
    {
        m_Icon.SetMonster(monId);
        
        m_MapName.text = fieldName;
        UI_Utill.SetGrayScale(gameObject, !isOpen);

        if (isOpen == false)
            transform.localScale = Vector3.one * 0.9f;
        
    }
    
}
