/*
 * Full-screen popups open and close behind a black screen fade. AddFullUI starts the fade and
 * builds the popup of type T inside the fade callback. FadeClose destroys the popup inside its own
 * fade callback. SetReturnLobbyMode restores the lobby view afterwards.
 */
using UnityEngine;

public class A2X_Full_Popup : A2X_UI_Base
{
    const float ms_fadeOutTime = 0.3f;
    const float ms_fadeInTime = 0.3f;

    static System.Action ms_OnFade;

    public static void Fade_Open(System.Action onFade = null)
    {
        AutoFade.StartFade(0f, ms_fadeOutTime, ms_fadeInTime, Color.black, () =>
        {
            if (onFade != null)
                onFade();
        });
    }

    public static void Fade_Close(System.Action onFade = null)
    {
        AutoFade.StartFade(0f, ms_fadeOutTime, ms_fadeInTime, Color.black, () =>
        {
            if (onFade != null)
                onFade();
        });
    }

    /// <summary>
    /// The popup does not exist yet when this returns, because AddUI runs only when AutoFade
    /// invokes the callback, so callers must take the instance from onLoad.
    /// </summary>
    public static void AddFullUI<T>(string path, System.Action<T> onLoad = null, bool initTransform = true) where T : A2X_Full_Popup
    {
        Fade_Open(() =>
        {
            string uiName = typeof(T).ToString();
            A2X.Log("load ui : " + uiName);
            T ui = AddUI<T>(path, initTransform);

            if (onLoad != null)
                onLoad(ui);
            A2X.Log("load ui end : " + uiName);
        });
    }

    public void FadeClose(System.Action onFade = null)
    {
        Fade_Close(() =>
        {
            // Destroying inside the callback keeps the popup on screen until the fade calls back,
            // and onFade runs after Destroy has been requested.
            Destroy(gameObject);
            if (onFade != null)
                onFade();
        });
    }

    public static void SetReturnLobbyMode()
    {
        // Nothing is restored when there is no lobby panel instance.
        if (LobbyUIPanel.instance != null)
        {
            LobbyUIPanel.SetVisible(true);
            Label_Nickname.Show(PopGameOptionLobby.showNickName);
            LobbyUIPanel.ShowUserGoods("normal");
            PlayerHeros.DeactivateMember(true);
            PlayerControlManager.Resume();

            OtherPlayerManager.instance.ShowOtherPlayer(true);

            // 카메라 조정
            PlayerControlManager.SetMainCameraEnable(true);

            // 중앙 케릭터 위치 조정
            UI_Utill.PlaceLobbyPlayerCharacter();
        }
    }
}
