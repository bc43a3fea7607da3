/*
 * Emote button that shows its ChatActionInfo icon and passes that info to On_Click when pressed.
 * Create instantiates the prefab under a parent and binds the info.
 */
using UnityEngine;
using System;

public class EmotionButton : MonoBehaviour
{
    [HideInInspector]
    public ChatActionInfo emotionInfo;

    public Action<ChatActionInfo> On_Click;

    public static EmotionButton Create(ChatActionInfo info, GameObject parent)
    {
        string prefab = "prefabs/UI/lobby/Chat/EmotionButton";

        GameObject go = NGUIScene.AddChild(prefab, parent.transform);
        EmotionButton button = go.GetComponent<EmotionButton>();
        button.SetData(info);

        return button;
    }


    public void SetData(ChatActionInfo info)
    {
        this.emotionInfo = info;
        GetComponent<UISprite>().spriteName = info.Icon;
        GetComponent<UIButton>().normalSprite = info.Icon;
    }
    

    public void OnClickEmotion()
    {
        // A button with no handler assigned ignores clicks.
        if (On_Click != null)
        {
            On_Click(emotionInfo);
        }
    }
}
