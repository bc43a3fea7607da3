/*
 * Chat list that keeps at most 100 rows under a scroll view, with the newest at the bottom.
 * GetNewChatMessage recycles the oldest row, a parked row or a new prefab instance. AddChatMessage
 * stacks a row under the last one. AddAllChatMessage parks every row and rebuilds a channel's
 * newest 100 entries over several frames, inserting older rows above.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ChatMessageList : MonoBehaviour
{
    const int ChatMessageCount = 100;

    public UIScrollView m_ScrollView;   

    /// <summary>
    /// Handle of the running rebuild, kept so that a new rebuild can stop it first.
    /// </summary>
    private Coroutine m_CoroutineAddChatMessageProcess;
    
    private List<ChatMessage> m_ChatList = new List<ChatMessage>();
    /// <summary>
    /// Rows parked by AddAllChatMessage, reused before any new prefab is instantiated.
    /// </summary>
    private List<ChatMessage> m_RemainChatList = new List<ChatMessage>();

    private void OnEnable()
    {
    }    

    private ChatMessage GetNewChatMessage()
    {   
        ChatMessage messageUI = null;
        // At the cap, the oldest row (index 0) is taken out and reused, so the list stays at 100.
        if (m_ChatList.Count >= ChatMessageCount)
        {
            messageUI = m_ChatList[0];
            m_ChatList.Remove(messageUI);
            messageUI.gameObject.SetActive(true);
        }
        else if (m_RemainChatList.Count > 0)
        {
            messageUI = m_RemainChatList[0];
            m_RemainChatList.Remove(messageUI);
            messageUI.gameObject.SetActive(true);
        }
        else
        {
            string prefab = "Prefabs/In_Asset/UI/lobby/Chat/ChatMessage";                

            GameObject go = NGUIScene.AddChild(prefab, m_ScrollView.transform);
            messageUI = go.GetComponent<ChatMessage>();
        }       
        
        return messageUI;
    }

    public void AddChatMessage(ChatData chat)
    {
        ChatMessage messageUI = GetNewChatMessage();
        messageUI.SetChatMsg(chat);

        // Each row sits under the previous one: a previous row at y -300 with height 60 gives
        // -360.
        if (m_ChatList.Count > 0)
        {
            ChatMessage prevMessageUI = m_ChatList[m_ChatList.Count-1];

            Vector3 pos = prevMessageUI.transform.localPosition;
            pos.y -= prevMessageUI.m_Height;
            messageUI.transform.localPosition = pos;
        }
        else
        {
            messageUI.transform.localPosition = Vector3.zero;
        }

        m_ChatList.Add(messageUI);
        
        // 좌표가 50000이 넘어가는 경우 UILabel 갱신이 제대로 되지 않습니다.
        // 그래서 좌표 재조정
        if (messageUI.transform.localPosition.y < -50000)
        {
            foreach (ChatMessage msgUI in m_ChatList)
            {
                msgUI.transform.localPosition += Vector3.up * 50000;
            }
        }

        // 스크롤의 리셋은 반드시 스크롤이 제일 아래에 있을때만 처리하도록 합니다.
        // ScrollBar가 갱신되어있는 상태가 아니면 ScrollView.ResetPosition으로 재조정해도 이상한 좌표로 튀는 경우가 있습니다.
        if (m_ScrollView.verticalScrollBar.value == 1 || m_ChatList.Count == 1)
        {
            ResetScrollPosition();
        }
    }

    public void ResetScrollPosition()
    {
        m_ScrollView.ResetPosition();
    }

    //기존의 리스트는 지우고 해당 리스트의 내용으로 채운다. 
    public void AddAllChatMessage(ChatListType type)
    {
        // Stopping the old rebuild first keeps two coroutines from inserting into m_ChatList at
        // once.
        if (m_CoroutineAddChatMessageProcess != null)
        {
            StopCoroutine(m_CoroutineAddChatMessageProcess);
        }

        // 리스트 리셋
        m_ChatList.ForEach((ChatMessage chatMessage) =>
        {
            chatMessage.SetNoUseMode();
            m_RemainChatList.Add(chatMessage);
        });
        m_ChatList.Clear();
       
        m_CoroutineAddChatMessageProcess = StartCoroutine(AddChatMessageProcess(type));
        m_ScrollView.ResetPosition();
    }

    // 태블릿에서 채팅 메시지 100개 렌더링하면 load가 걸려서 작업을 나눕니다.
    // 만약 채팅에 100개 이상의 메시지가 요구되는 경우 스레드 작업이 필요하므로 유의합니다.
    IEnumerator AddChatMessageProcess(ChatListType type)
    {
        // The type must be a key of ChatManager.ms_ChatDataList, because the dictionary indexer
        // throws otherwise.
        List<ChatData> chatdatas = ChatManager.ms_ChatDataList[type];
        // With 250 entries endIndex is 150, so entries 249 down to 150 are walked, newest first.
        int endIndex = chatdatas.Count - ChatMessageCount;
        endIndex = Mathf.Max(0, endIndex);

        bool isFirst = true;

        int count = 0;
        for (int i = chatdatas.Count - 1; i >= endIndex; i--)
        {
            if (m_ChatList.Count >= ChatMessageCount)
            {
                break;
            }

            ChatData data = chatdatas[i];

            if (isFirst)
            {
                isFirst = false;
                // The newest entry goes through AddChatMessage, which places it at y 0 in the
                // empty list and resets the scroll.
                AddChatMessage(data);
            }
            else
            {
                ChatMessage prevMessageUI = m_ChatList[0];

                ChatMessage messageUI = GetNewChatMessage();
                messageUI.SetChatMsg(data);

                m_ChatList.Insert(0, messageUI);

                Vector3 pos = prevMessageUI.transform.localPosition;
                // Older rows go above the current top row by their own height and are inserted at
                // index 0, so the list stays ordered from oldest to newest.
                pos.y += messageUI.m_Height;

                messageUI.transform.localPosition = pos;
            }

            // count is checked before it is incremented, so the first eleven rows are placed
            // before StartCoroutine returns and each later row waits one frame.
            if (count >= 10)
            {
                yield return null;
            }

            ++count;
        }

        m_CoroutineAddChatMessageProcess = null;
    }    
}
