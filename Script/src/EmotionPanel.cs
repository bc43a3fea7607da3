/*
 * Emote picker. It loads the chat action table if needed and feeds CUIListView one EmotionButton
 * per entry. The chosen emote id is sent as a CHAT_EMOTE request. The picker opens and closes with
 * child TweenPosition animations and holds a back key subscription while open.
 */
using UnityEngine;

public class EmotionPanel : MonoBehaviour
{
    public UIScrollView m_ScrollView;
    public GameObject m_Emotion;   
    public CUIListView m_ListView;

    private bool m_IsOpen = false;

    void Awake()
    {
        // The table is loaded once and shared, so later panels reuse InfoList.
        if (GameData<ChatActionData, ChatActionInfo>.InfoList == null)
        {
            GameData<ChatActionData, ChatActionInfo>.CreateFromLocal("chat_action_lists");
        }

        m_ListView.OnUpdateItem = OnUpdateItem;
        m_ListView.OnGetItemCount = OnGetItemCount;

        m_ListView.Init(-1);
    }

    protected virtual void OnDisable()
    {
        // Drops the back key hook so that a disabled panel is not toggled by the back key.
        BackKeyManager.Unsubscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBtnEmotion);
    }

    public void OnEmotion(ChatActionInfo info)
    {
        ClientNet.webSocket.REQ_Chat(info.Id, Dalsanex.Net.Constants.ChatTypes.CHAT_EMOTE);
    }

    public void OnBtnLeft()
    {
        m_ScrollView.Scroll(-1);
    }

    public void OnBtnRight()
    {
        m_ScrollView.Scroll(1);
    }

    public void OnBtnEmotion()
    {
        m_IsOpen = !m_IsOpen;

        if (m_IsOpen == true)
        {
            m_Emotion.SetActive(true);
            BackKeyManager.Subscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBtnEmotion);
        }
        else
        {
            // 144008 : 채팅창이 닫힌 이후 ClosePopup을 할시 메인메뉴 씬으로 돌아가는 버그 수정
            BackKeyManager.Unsubscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBtnEmotion);
        }

        TweenPosition[] tweens = this.gameObject.GetComponentsInChildren<TweenPosition>();

        for (int i = 0; i < tweens.Length; i++)
        {
            TweenPosition tween = tweens[i];

            // Tweens play forward when opening and in reverse when closing.
            tween.Play(m_IsOpen,false);
            if (tween.gameObject == m_Emotion)
            {
                if (m_IsOpen == false)
                {
                    // On close, the emote area is hidden only after its tween finishes. On open,
                    // that pending hide is cleared so a quick reopen stays visible.
                    tween.SetOnFinished(() => {m_Emotion.SetActive(false); });
                }
                else
                {
                    tween.onFinished.Clear();
                }
            }
        }
    }   

    private void OnUpdateItem(int index, GameObject item)
    {
        var info = GameData<ChatActionData, ChatActionInfo>.InfoList[index];
        var button = item.GetComponent<EmotionButton>();
        // The handler and data are set again on every update of the item.
        button.On_Click = OnEmotion;
        button.SetData(info);
    }

    private int OnGetItemCount()
    {
        return GameData<ChatActionData, ChatActionInfo>.InfoList.Count;
    }
}
