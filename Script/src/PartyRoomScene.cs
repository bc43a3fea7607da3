/*
 * Loads the party lobby scene additively on demand and keeps the loaded scene's component in
 * Instance. ExistCheckAndAction runs its action at once if the scene is already loaded; otherwise
 * it stores the action for the new instance's Awake to run once. After loading, Start creates the
 * room panel from the party room data. After 0.3 seconds it plays the hero's spawn effect, resets
 * its rotation, stops auto movement and resumes player control.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PartyRoomScene : MonoBehaviour
{
    public static PartyRoomScene Instance
    {
        get;
        set;
    }
    static Action created;

    public static void ExistCheckAndAction(Action action = null)
    {
        if(Instance == null)
        {
            SceneManager.LoadSceneAsync("PartyLobby", LoadSceneMode.Additive);
            // Only the latest pending action is kept until Awake runs it.
            created = action;
        }
        else
        {
            if(action != null)
                action();
        }
    }

    public static void DestroyRoom()
    {
        if (Instance != null)
        {
            SceneManager.UnloadScene("PartyLobby");

            // Clearing Instance lets the next ExistCheckAndAction load the scene again.
            Instance = null;
        }
    }

   
    public static fastJSON.JsonData m_PartyData;

    public Camera m_Camera;
    public List<GameObject> m_RefreshShaderObjects;

    void Awake()
    {
        Instance = this;

        AutoResolution.SetResolution(m_Camera);
        foreach (var go in m_RefreshShaderObjects)
        {
            AssetBundleManager.RefreshShader(go);
        }

        if (created != null)
        {
            created();
            created = null;
        }
    }

    void Start()
    {
        //방 정보 있으니까 바로 띄우자

        DelayedCall.delayCall(.3f, () =>
        {
            UI_Utill.SaveLobbyPlayerPlace(false);

            PlayerHeros.Player.PlaySpawnEffect(transform.position, true, true);
            PlayerHeros.Player.Rotation = Quaternion.identity;
            PlayerHeros.Player.FieldStand();

            AutoMoveManager.StopAll(false);
            PlayerControlManager.Resume();
        });


        var panel = PartyRoomPanel.Create();
        panel.SetData(PartyGameManager.PartyRoomData);
    }
}
