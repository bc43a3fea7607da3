/*
 * Spawns the party-field entry countdown from its prefab, blocks the back key while it runs, and
 * sets its last second to 1.
 */
using UnityEngine;

public class PartyFieldEnterTimer : A2X_CountDown
{
    public static PartyFieldEnterTimer Create()
    {
        var go = NGUIScene.AddChild("Prefabs/In_Asset/UI/Party/PartyFieldEnterTimer", true);

        var timer = go.GetComponent<PartyFieldEnterTimer>();
        timer.BackKeyBlock();

        timer.m_LastSec = 1;


        return go.GetComponent<PartyFieldEnterTimer>();
    }
}
