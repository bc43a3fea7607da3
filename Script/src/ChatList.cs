/*
 * Pooled chat list that shows the tail of one channel from ChatManager.ms_ChatDataList.
 * ReferAllChatMessage points the base panel at a channel's list, AddAllChatMessage builds cells
 * for its newest entries, and OnRecvChat appends one more. Cells stack downward from the previous
 * cell's y minus its height. The swap overrides re-lay recycled cells when the base panel moves
 * them to the other end.
 */
using System;
using UnityEngine;


public class ChatList : UIObjectPoolPanel<ChatData, ChatMessage>
{
    public UIScrollView m_ScrollView;

    protected override void Awake()
    {
        base.Awake();
        CreateMessagePool();
    }

    public void CreateMessagePool()
    {
        m_UIObjectPool.Initialize(transform, "Prefabs/In_Asset/UI/lobby/Chat/ChatMessage");
    }

    /// <summary>
    /// Only rebinds the target list and builds no cells; an unknown type leaves the previous target
    /// in place.
    /// </summary>
    public void ReferAllChatMessage(ChatListType type)
    {
        if (ChatManager.ms_ChatDataList.ContainsKey(type))
        {
            m_ObjectListTarget = ChatManager.ms_ChatDataList[type];
        }
    }

    public void AddAllChatMessage(ChatListType type)
    {
        if (ChatManager.ms_ChatDataList.ContainsKey(type))
        {
            int startIdx = 0;
            int lastIdx = ChatManager.ms_ChatDataList[type].Count;

            // Only the newest Capacity entries get cells: with 100 messages and a capacity of 30,
            // startIdx is 70 and entries 70 to 99 are added.
            if (lastIdx > m_UIObjectPool.Capacity) startIdx = lastIdx - m_UIObjectPool.Capacity;

            for (int idx = startIdx; idx < lastIdx; idx++)
            {
                AddMessage(ChatManager.ms_ChatDataList[type][idx], idx);
            }      
        }   
    }  

    public void OnRecvChat(ChatData data)
    {
        // Does nothing until ReferAllChatMessage has set a target list.
        if (m_ObjectListTarget == null) return;
        AddMessage(data, m_ObjectListTarget.Count);        
    }
   
    public void AddMessage(ChatData data, int index)
    {
        ChatMessage m_ChatMessage = null;
        float position = 0.0f;        
        if (m_ObjectList.Count > 0)
        {
            PoolUI<ChatMessage> prevData = m_ObjectList[m_ObjectList.Count - 1];
            ChatMessage prevMessageUI = prevData.m_PoolUI;        
            // Each new cell goes just under the last one: a previous cell at y -120 with height 50
            // puts this one at -170, and the first cell sits at 0.
            position = prevMessageUI.transform.localPosition.y - prevMessageUI.m_Height;
        }        

        GameObject go = m_UIObjectPool.GetMsgObject();
        // When the pool has no free object, the base panel's RecycleObject supplies one.
        if (go == null) go = RecycleObject();
        
        m_ChatMessage = go.GetComponent<ChatMessage>();
        m_ChatMessage.SetChatMsg(data);

        m_ChatMessage.gameObject.SetActive(true);
        m_ChatMessage.transform.parent = m_ScrollView.transform;
        m_ChatMessage.transform.localScale = Vector3.one;

        Vector3 pos = m_ChatMessage.transform.localPosition;
        pos.x = 0.0f;
        pos.y = position;
        m_ChatMessage.transform.localPosition = pos;

        PoolUI<ChatMessage> data_pop = new PoolUI<ChatMessage>();
        data_pop.m_Idx = index;
        data_pop.m_PoolUI = m_ChatMessage;
        m_ObjectList.Add(data_pop);

        m_ScrollView.ResetPosition();
    }
   
    private void RefreshMessagePosition()
    {
        if (m_ObjectListTarget.Count < m_UIObjectPool.Capacity) return;
        if (m_ObjectList.Count < m_UIObjectPool.Capacity) return;

        int f = 0;
        int startDataIdx = m_ObjectListTarget.Count - m_UIObjectPool.Capacity;

        for (int i = startDataIdx; i < m_ObjectListTarget.Count; i++)
        {
            ChatData msg = m_ObjectListTarget[i];

            PoolUI<ChatMessage> refreshUI = m_ObjectList[f];
            refreshUI.m_Idx = i;
            refreshUI.m_PoolUI.SetChatMsg(msg);            

            Vector3 pos = refreshUI.m_PoolUI.transform.localPosition;
            refreshUI.m_PoolUI.transform.localPosition = pos;

            f++;
        }
    }

    /// <summary>
    /// Lays a cell out downward: its top goes at lastPos and lastPos moves down by its height, so
    /// with lastPos -100 and height 40 the cell sits at -100 and the next one starts at -140.
    /// </summary>
    protected override void LastMessageContentSwap(int idx, PoolUI<ChatMessage> refreshUI, ref float lastPos)
    {
        ChatData msg = m_ObjectListTarget[idx];
        
        refreshUI.m_Idx = idx;
        refreshUI.m_PoolUI.SetChatMsg(msg);
     
        float curUICellHeight = refreshUI.m_PoolUI.m_Height;
        Vector3 pos = refreshUI.m_PoolUI.transform.localPosition;
        pos.y = lastPos;
        refreshUI.m_PoolUI.transform.localPosition = pos;

        lastPos = pos.y - curUICellHeight;
    }

    /// <summary>
    /// Lays a cell out upward: the cell goes at lastPos plus its height and lastPos becomes that y,
    /// so with lastPos 0 and height 40 the cell sits at 40 and the next one goes above it.
    /// </summary>
    protected override void ForwardMessageContentSwap(int idx, PoolUI<ChatMessage> refreshUI, ref float lastPos)
    {
        ChatData msg = m_ObjectListTarget[idx];

        refreshUI.m_Idx = idx;
        refreshUI.m_PoolUI.SetChatMsg(msg);

        float curUICellHeight = refreshUI.m_PoolUI.m_Height;
        Vector3 pos = refreshUI.m_PoolUI.transform.localPosition;
        pos.y = lastPos + curUICellHeight;
        refreshUI.m_PoolUI.transform.localPosition = pos;

        lastPos = pos.y;
    }
}
