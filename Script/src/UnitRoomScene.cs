/*
 * Drives the additively loaded "UnitPartyRoom" scene, which shows a party model and its position
 * anchors. Callers use ExistCheckAndAction, which runs an action at once if the room exists.
 * Otherwise it loads the scene and stores the action, and Start runs it once the room has come up.
 * SetViewRotation tweens the model's yaw to one of four fixed angles, and the static helpers show,
 * hide, destroy or query the single live room.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class UnitRoomScene : MonoBehaviour
{
    public static UnitRoomScene Instance { get; set; }

    void Awake()
    {
        AutoResolution.SetResolution(m_Camera);
        Instance = this;
        Destroy(BakeLight);
        BakeLight = null;
    }

    /// <summary>
    /// Pending action from ExistCheckAndAction, run once and cleared in Start of the newly loaded
    /// room.
    /// </summary>
    private static Action created;

    void Start()
    {
        if (created != null)
        {
            created();
            // Shaders under "Unitparty" are refreshed after the action has run.
            AssetBundleManager.RefreshShader(GameObject.Find("Unitparty"));
            created = null;
        }
    }

	void OnDestroy ()
    {
        if (BakeLight != null)
            Destroy(BakeLight);
        Instance = null;
	}

    public UnityEngine.GameObject Model;

    public UnityEngine.GameObject[] Pos = new UnityEngine.GameObject[5];

    public UnityEngine.GameObject BakeLight;

    public UnityEngine.Camera m_Camera;

    /// <summary>
    /// Last view index requested, used to pick a longer tween for the wide swing between views 0
    /// and 3.
    /// </summary>
    private int prevIndex = 0;

    public void SetViewRotation(int index, Action onEnd = null)
    {
        // Index 0 to 3 maps to yaw 25, 12.5, -12.5 and -25 degrees.
        const float ANGLE_ONE = 25f;
        const float ANGLE_TWO = ANGLE_ONE * 0.5f;

        if (index > 3)
        {
            A2X.LogError("index > 3");
            return;
        }

        A2X.Log("SetViewRotation : " + index);

        // 돌리는 시간은 짧게
        float time = 0.25f; 
        // Moving from 0 to 3 or back spans 50 degrees, so it gets 0.6 seconds instead of 0.25.
        if ((prevIndex == 3 && index == 0) || (prevIndex == 0 && index == 3)) 
        {
            // 순간 이동이 느끼지 않게 할려면 이 정도의 시간 필요
            time = 0.6f; 
        }

        float[] angles =
        {
            ANGLE_ONE,  ANGLE_TWO, 
            -ANGLE_TWO, -ANGLE_ONE
        };

        var fromRot = new Quaternion(
            Model.transform.rotation.x,
            Model.transform.rotation.y,
            Model.transform.rotation.z,
            Model.transform.rotation.w
            );

        // The target keeps the current rotation but has its euler yaw replaced by the chosen
        // angle.
        var toRot = new Quaternion(
            Model.transform.rotation.x,
            Model.transform.rotation.y,
            Model.transform.rotation.z,
            Model.transform.rotation.w
            );
        var toEuler = toRot.eulerAngles;
        toEuler.y = angles[index];
        toRot.eulerAngles = toEuler;

        // The tween runs a value from 0 to 1 with ease-out, and each step lerps the model between
        // the start and target rotations.
        var tweener = A2XTweenNum.Begin(Model, time, 0, 1);
        tweener.method = A2XTweener.Method.EaseOut;
        tweener.AddCallback((val) =>
        {
            Model.transform.rotation = Quaternion.Lerp(fromRot, toRot, val);
        });
        tweener.SetOnFinished(new EventDelegate.Callback(() =>
        {
            if (onEnd != null)
            {
                onEnd();
            }
        }));

        // prevIndex is updated as soon as the call is made, not when the tween finishes.
        prevIndex = index;
    }

    public static void ExistCheckAndAction(Action action)
    {
        if (Instance == null)
        {
            // The room appears in a later frame, so the action waits in created until its Start
            // runs.
            SceneManager.LoadScene("UnitPartyRoom", LoadSceneMode.Additive);
            created = action;
        }
        else
        {
            if (action != null)
            {
                action();
            }
        }
    }

    public static void DestroyRoom()
    {
        if(Instance != null)
        {
            Destroy(Instance.gameObject);
            SceneManager.UnloadScene("UnitPartyRoom");
        }
    }

    public static void Show(bool isShow)
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(isShow);
        }
    }

    public static Transform GetPos(int index)
    {
        if (Instance == null) return null;
        // Indices outside the Pos array return null instead of throwing.
        if (index < 0 || Instance.Pos.Length <= index) return null;
        return Instance.Pos[index].transform;
    }
}
