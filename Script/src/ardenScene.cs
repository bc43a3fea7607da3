/*
 * Boots the client: it sets up game settings, networking, frame rate, background running, screen
 * sleep and the platform service. Debug builds get account grade 3. The coroutine then waits a
 * frame at a time until the NGUI UI camera is enabled, applies the resolution and fades into the
 * "Login" scene.
 */
using UnityEngine;
using System.Collections;

using fastJSON;

public class ardenScene : Scene
{
    IEnumerator Start()
    {
        // 설정 초기화
        GameSetting.Init();
        
        ClientNet.InitNet();
        
        Application.targetFrameRate = 60;
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        PlatformService.Instance.Init();

        if (Debug.isDebugBuild)
        {
            UserAccount.Grade = 3;
        }


        // NGUI 초기화 체크
        NGUIScene.ResetNGUI();
        while (true)
        {
            if (NGUIScene.IsUICameraEnabled)
            {
                break;
            }
            yield return null;
        }

        AutoResolution.ResolutionView();

        // 로그인 씬으로 이동
        AutoFade.LoadLevel("Login", 1f, 1f, 1f, Color.white);
    }

    void Update()
    {
    }
}
