/*
 * Keeps a fixed row of four party member slots, built once in Awake, and maps room data onto them
 * in player order. Players are found by usn through GetSlot, and the per-player state setters
 * forward to the matching slot, doing nothing when no slot matches. Reposition renames the slots
 * as ordering keys, with the leader "00" and empty slots "99", then lays out the grid after a
 * short delay. UpdateFieldState reads the party room data, other-player objects and field monsters
 * to pick one status for each remote member.
 */
using UnityEngine;
using System.Collections.Generic;


public class PartyMemberList : MonoBehaviour
{
    public UIGrid m_Grid;

    List<PartyMemberSlot> m_PartyMemberSlots = new List<PartyMemberSlot>();
    
    public static PartyMemberList Create(Transform parent)
    {
        string path = "Prefabs/In_Asset/UI/Party/PartyMemberList";
        GameObject go = NGUIScene.AddChild(path, parent);

        return go.GetComponent<PartyMemberList>();
    }

    void Awake()
    {
        // Four slots are the fixed capacity; SetData never adds more, so players beyond the fourth
        // are not shown.
        for (int i = 0; i < 4; i++)
        {
            var pms = PartyMemberSlot.Create(m_Grid.transform);
            pms.SetEmpty();

            m_PartyMemberSlots.Add(pms);
        }
        m_Grid.Reposition();
    }

    public void SetData(PartyRoomData data, bool isPartyRoom = true)
    {
        bool isLeader = data.leader_usn == UserAccount.USN;

        for (int i = 0; i < m_PartyMemberSlots.Count; i++)
        {
            var slot = m_PartyMemberSlots[i];

            // Slots past the player count become empty. In the party room they stay visible and
            // show the add button only to the leader; elsewhere they are hidden.
            if (i >= data.players.Count)
            {
                if(isPartyRoom)
                    slot.SetEmpty(isLeader);
                else
                    slot.gameObject.SetActive(false);

                continue;
            }

            slot.gameObject.SetActive(true);
            PartyGamePlayer pgm = data.players[i];
            slot.SetData(pgm);
        }

        Reposition();
    }

    public void ShowAddButton(bool isShow)
    {
        for (int i = 0; i < m_PartyMemberSlots.Count; i++)
        {
            var slot = m_PartyMemberSlots[i];
            if (slot.Player == null)
                slot.ShowAddButton(isShow);
        }
    }
    public void UpdatePlayer(PartyGamePlayer player)
    {
        PartyMemberSlot slot = GetSlot(player.usn);
        if (slot != null)
        {
            slot.SetData(player);
            Reposition();
        }
    }

    public void Reposition()
    {
        // Example: two players with the leader at index 1 give the slot names "01", "00", "99",
        // "99".
        for (int i = 0; i < m_PartyMemberSlots.Count; i++)
        {
            var slot = m_PartyMemberSlots[i];
            if (slot.Player == null)
            {
                slot.name = "99";
            }
            else if(slot.Player != null && slot.Player.is_leader == true)
            {
                slot.name = "00";
            }
            else
            {
                slot.name = (i + 1).ToString("00");
            }
        }

        DelayedCall.delayCall(.1f, ()=> { m_Grid.Reposition(); });
    }

    public PartyMemberSlot GetSlot(string usn)
    {
        // Returns the first slot whose player has this usn, or null when none matches; empty slots
        // never match.
        return m_PartyMemberSlots.Find(s => s.Player != null && s.Player.usn == usn);
    }

    public void UpdateFieldState(Dalsanex.Net.Constants.FieldState fieldState)
    {
        foreach (var player in PartyGameManager.PartyRoomData.players)
        {
            // The local player is skipped, so its own slot is never changed here.
            if (player.usn == UserAccount.USN)
                continue;

            var otherPlayer = MonoSingleton<OtherPlayerManager>.instance.FindOtherPlayer(player.usn) as FieldOtherPlayer;
            var slot = GetSlot(player.usn);
            if (slot == null)
                continue;

            // At battle end, a member with no other-player object yet is marked loading, and
            // members that already have one are left as they are.
            if (fieldState == Dalsanex.Net.Constants.FieldState.BATTLE_END)
            {
                if (otherPlayer == null)
                {

                    slot.SetLoading(true);
                }
                    
            }
            else
            {
                // Disconnect takes priority, and a missing object also counts as disconnected, so
                // the later branches know the object exists.
                if (player.status == (int)Dalsanex.Net.Constants.PartyPlayerStatus.DISCONNECTING
                    || otherPlayer == null)
                    slot.SetDisconnect(true);
                else if (otherPlayer != null && otherPlayer.IsWipeout == true)
                {
                    slot.SetDie(true);
                }
                else
                {
                    bool isHelp = false;
                    // A member not fighting a monster keeps whatever state the slot already shows.
                    if (otherPlayer.battleMonsterObjectId <= 0)
                        continue;

                    // Help is shown only when the monster this member fights is in the field's
                    // list with IsHelpMe set; otherwise the slot's current state is cleared with
                    // Revert.
                    foreach (var data in RandomTile.ms_Instance.m_MapInfo.field_monsters)
                    {
                        if (otherPlayer.battleMonsterObjectId == data.ObjectId)
                        {
                            if (data.IsHelpMe == true)
                            {
                                slot.SetHelp(true);
                                isHelp = true;
                                break;
                            }
                        }
                    }

                    if (isHelp == false)
                        slot.Revert();
                }
            }
        }
    }

    public void SetDisconnect(string usn, bool isDisConnected)
    {
        var slot = GetSlot(usn);

        if (slot != null)
            slot.SetDisconnect(isDisConnected);
    }

    public void SetDie(string usn, bool isDie)
    {
        var slot = GetSlot(usn);

        if (slot != null)
            slot.SetDie(isDie);
    }

    public void SetHelp(string usn, bool isHelp)
    {
        var slot = GetSlot(usn);

        if (slot != null)
            slot.SetHelp(isHelp);
    }

    public void SetWaiting(string usn, bool isWait)
    {
        var slot = GetSlot(usn);

        if (slot != null)
            slot.SetWaiting(isWait);
    }

    public void SetLoading(string usn, bool isLoading)
    {
        var slot = GetSlot(usn);

        if (slot != null)
            slot.SetLoading(isLoading);
    }
}
