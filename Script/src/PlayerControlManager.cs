/*
 * Turns touch input into player movement and camera control, and holds static references to the
 * field and battle cameras. Control state is toggled with Resume and Pause, which subscribe and
 * unsubscribe the EasyTouch handlers, so input only acts while IsControl is true. A tap raycasts
 * against a fixed layer mask and either sends the target CPlayer somewhere or triggers NPC and
 * menu actions. Holding the touch keeps retargeting ground moves. Swipes and pinches drive a
 * FollowCamera that this component adds to itself in Awake. Battle cameras are found under a fixed
 * Battle hierarchy, and their view presets are switched by snapping or by a short interpolation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;

public class PlayerControlManager : MonoSingleton<PlayerControlManager>
{
    /// <summary>
    /// Player being driven. Most control methods return early while it is null.
    /// </summary>
    CPlayer target;

    public static CPlayer onTarget
    {
        get { return MonoSingleton<PlayerControlManager>.instance.target; }
        set { MonoSingleton<PlayerControlManager>.instance.target = value; }
    }
    public static bool IsControl
    {
        get; set;
    }

    /// <summary>
    /// Static, so these references outlive scene objects and stay shared by every caller. Init
    /// methods must run before the getters below hold values.
    /// </summary>
    static GameObject fieldCamera = null;
    static GameObject battleCamera = null;
    static GameObject a_Dummy = null;
    static GameObject p_Dummy = null;
    static GameObject camDummy = null;
    static GameObject curCamera = null;
    static FollowCamera followControls = null;

    protected override void Awake()
    {
        base.Awake();
        IsControl = false;

        // The FollowCamera is static, so it is created once and starts disabled until
        // UpdateFollowModel enables it.
        if (followControls == null)
        {
            followControls = gameObject.AddComponent<FollowCamera>();
            followControls.SetActive(false);
        }

        // Raycasts from taps only hit these layers. Anything on other layers is passed through.
        layerMask = 1 << LayerMask.NameToLayer("C_Ground") |
                        1 << LayerMask.NameToLayer("Character") |
                        1 << LayerMask.NameToLayer("FieldMonster") |
                        1 << LayerMask.NameToLayer("Player") |
                        1 << LayerMask.NameToLayer("Others") |
                        1 << LayerMask.NameToLayer("Item") |
                        1 << LayerMask.NameToLayer("Trigger");
    }

    /// <summary>
    /// Returns true only when a move order was issued. On_TouchStart uses that result to decide
    /// whether holding the finger continues the move.
    /// </summary>
    bool SimpleTabRoutine(Gesture gesture)
    {
        if (BattleManager.IsBattle)
            return false;

        if (!IsControl || Camera.main == null)
            return false;

        if (gesture.touchCount != 1)
            return false;

        Ray ray = Camera.main.ScreenPointToRay(gesture.position);
        RaycastHit hit;

        GameObject targetObj = null;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            targetObj = hit.collider.gameObject;
            // Dispatched for any hit, including NPC and menu taps that do not move the player.
            EventManager.dispatchEvent("MoveToTouch_Start");

            if (targetObj.layer == LayerMask.NameToLayer("C_Ground"))
            {
                // When the hit point is off the navmesh, it snaps to the nearest navmesh point
                // within 10 units. With none found, the tap does nothing.
                if (ActorMoveController.IsNavMeshOver(hit.point) == false)
                {
                    NavMeshHit navhit;
                    bool over = NavMesh.SamplePosition(hit.point, out navhit, 10.0f, NavMesh.AllAreas);
                    if (over)
                    {
                        target.MoveToTouch(navhit.position);
                        return true;
                    }
                    else
                    {
                        A2X.Log("네비매쉬 없다");
                        return false;
                    }

                }

                target.MoveToTouch(hit.point);
                return true;
            }
            else if(targetObj.layer == LayerMask.NameToLayer("FieldMonster"))
            {
                target.MoveToTouch(targetObj.gameObject);
                return true;
            }
            else if(targetObj.tag == "Monster")
            {
                // Objects tagged Monster are taken to be children of the actual target, so the
                // move goes to the parent.
                target.MoveToTouch(targetObj.transform.parent.gameObject);
                return true;
            }
            else if(targetObj.layer == LayerMask.NameToLayer("Item"))
            {
                target.MoveToTouch(targetObj.transform.parent.gameObject);
                return true;
            }
            else if(targetObj.layer == LayerMask.NameToLayer("Others"))
            {
                // The character menu opens only in the lobby. This branch returns false, so
                // holding does not follow up.
                if (LobbyScene.Instance != null)
                {
                    CharMenu.Create(targetObj);
                }
            }
            else
            {
                if (targetObj.tag == "NPC")
                {
                    CNPC npc = targetObj.GetComponentInParent<CNPC>();
                    if (npc != null)
                    {
                        // Both the nickname label's message and the NPC's own touch handler run
                        // for one tap.
                        Label_Nickname label = HasParent<CActor, Label_Nickname>.Find(npc);
                        if (label != null)
                        {
                            label.TouchMessage();
                        }
                        npc.OnMouseTouch();
                    }
                }
            }
        }
        else
            A2X.Log("failed!!! raycast");

        return false;
    }

    /// <summary>
    /// Requires followControls, which Awake creates. A null setting only logs.
    /// </summary>
    public static void StartCameraView(SceneSetting setting)
    {
        
        if (setting != null)
        {
            A2X.Log("Camera Setting data");
            followControls.SetTargetview(setting);
        }
        else
        {
            A2X.Log("Camera Setting is null");
        }
    }
    public static void InitFieldCamera()
    {
        
        string curSceneName = SceneManager.GetActiveScene().name;
        // Dungeon, effect-tool and test scenes use the object named F_Camera. Other scenes use
        // whatever Camera.main is.
        if (DungeonScene.Instance != null || curSceneName.Contains("EffectTool") || curSceneName.Contains("Test"))
        {
            GameObject temp = GameObject.Find("F_Camera");
            if (temp != null)
            {
                fieldCamera = temp;
            }

            if (fieldCamera == null)
            {
                A2X.Log("F_Camera not found!!!");
            }
            else
            {
                Camera cam = fieldCamera.GetComponent<Camera>();
                if (cam != null)
                {
                    // UI_LOWER, UI_UPPER, UI Layer
                    cam.cullingMask &= ~(1 << (LayerMask.NameToLayer("UI_UPPER") & 31)
                        | 1 << (LayerMask.NameToLayer("UI_LOWER") & 31)
                        | 1 << (LayerMask.NameToLayer("UI") & 31));
                }
            }
            AutoResolution.SetResolution(fieldCamera);
        }
        else
        {
            if (Camera.main == null)
            {
                A2X.LogError("Camera.main == null");
            }
            else
            {
                fieldCamera = Camera.main.gameObject;
            }
        }
        // The field camera becomes current even when none was found, so curCamera may be null
        // after this.
        curCamera = fieldCamera;
        UpdateBloomFilter();
    }

    public static void UpdateBloomFilter()
    {
        FastBloom fieldBloom = null;
        FastBloom battleBloom = null;

        if (fieldCamera != null)
            fieldBloom = fieldCamera.gameObject.GetComponent<FastBloom>();
        if (battleCamera != null)
            battleBloom = battleCamera.gameObject.GetComponent<FastBloom>();

        // Bloom is turned on only at the Simple quality level and off at every other level.
        if (QualitySettings.currentLevel == QualityLevel.Simple)
        {
            if (fieldBloom != null)
                fieldBloom.enabled = true;
            if (battleBloom != null)
                battleBloom.enabled = true;
        }
        else
        {
            if (fieldBloom != null)
                fieldBloom.enabled = false;
            if (battleBloom != null)
                battleBloom.enabled = false;
        }

        // Copies the field bloom's settings so both cameras look the same after a camera switch.
        if (fieldBloom != null && battleBloom != null)
        {
            battleBloom.blurIterations = fieldBloom.blurIterations;
            battleBloom.threshhold = fieldBloom.threshhold;
            battleBloom.intensity = fieldBloom.intensity;
        }
    }

    public static void InitBattleCamera()
    {
        GameObject battle = GameObject.Find("Battle");
        if (battle == null)
        {
            A2X.LogError("battle not found!!!");
        }

        // Expects the hierarchy Battle/P_Dummy/A_Dummy/CamDummy/B_Camera. ChangeSkillZoom later
        // scales A_Dummy, and ChangeBattleCamera looks up presets under CamDummy.
        p_Dummy = battle.transform.Find("P_Dummy").gameObject;
        a_Dummy = p_Dummy.transform.Find("A_Dummy").gameObject;
        camDummy = a_Dummy.transform.Find("CamDummy").gameObject;
        battleCamera = camDummy.transform.Find("B_Camera").gameObject;

        AutoResolution.SetResolution(battleCamera);

        // 처음엔 비활성화 시켜준다
        battleCamera.SetActive(false);

        Transform sCamera = camDummy.transform.Find("S_Camera");
        // S_Camera is optional here. Other methods that use it look it up again under CamDummy.
        if (sCamera)
        {
            AutoResolution.SetResolution(sCamera.gameObject);
        }
    }

    public static void StartEffectTest()
    {
        InitFieldCamera();
        InitBattleCamera();
    }

    /// <summary>
    /// Order matters: the field camera must be found before UpdateFollowModel attaches the follow
    /// camera to it, and Resume enables input in between.
    /// </summary>
    public static void StartControl()
    {
        if (MonoSingleton<PlayerControlManager>.instance.target == null)
        {
            return;
        }

        A2X.Log("Player START CONTROL!!!");

        InitFieldCamera();
        Resume();
        UpdateFollowModel();
    }

    public static void UpdateFollowModel()
    {
        if (MonoSingleton<PlayerControlManager>.instance.target == null)
        {
            return;
        }

        // Points the follow camera at the target's model transform. Without a field camera the
        // follow state is left unchanged.
        if (fieldCamera != null)
        {
            curCamera = fieldCamera;
            Camera cam = fieldCamera.GetComponent<Camera>();
            followControls.SetActive(true);
            followControls.ResetCamera(cam, MonoSingleton<PlayerControlManager>.instance.target.ModelObject.transform);
        }
    }
    public static void EndControl()
    {
        if (MonoSingleton<PlayerControlManager>.instance.target == null)
        {
            return;
        }

        Pause();
    }

    /// <summary>
    /// The MainCamera tag moves along with activation, so Camera.main, which tap raycasts use,
    /// resolves to the active view.
    /// </summary>
    public static void ChangeCamera(CameraMode changeType)
    {
        if (changeType == CameraMode.FollowView)
        {
            if (fieldCamera != null)
            {
                fieldCamera.SetActive(true);
                fieldCamera.tag = "MainCamera";
            }

            if (battleCamera != null)
            {
                battleCamera.SetActive(false);
                battleCamera.tag = "Untagged";
            }

            curCamera = fieldCamera;
        }
        else
        {
            if (fieldCamera != null)
            {
                fieldCamera.SetActive(false);
                fieldCamera.tag = "Untagged";
            }

            if (battleCamera != null)
            {
                battleCamera.SetActive(true);
                battleCamera.tag = "MainCamera";
            }

            curCamera = battleCamera;
        }

        UpdateBloomFilter();
    }

    public static void SetFollowControl(bool active)
    {
        followControls.SetActive(active);
    }

    /// <summary>
    /// Acts on the field camera, since MainCamera returns fieldCamera, and not on the current
    /// camera.
    /// </summary>
    public static void SetMainCameraEnable(bool isEnable)
    {
        if (MainCamera == null)
            return;

        Camera mainCam = MainCamera.GetComponent<Camera>();
        if (mainCam != null)
            mainCam.enabled = isEnable;
    }

    public static GameObject MainCamera { get { return fieldCamera; } }
    public static GameObject BattleCamera { get { return battleCamera; } }
    public static GameObject CurCamera { get { return curCamera; } }
    public static GameObject P_Dummy { get { return p_Dummy; } }
    public static GameObject CamDummy { get { return camDummy; } }
    public static GameObject A_Dummy { get { return a_Dummy; } }

    public static void Pause()
    {
        // The IsControl guard keeps the handlers from being unsubscribed twice or subscribed twice
        // in Resume.
        if (IsControl == false)
        {
            return;
        }

        A2X.Log("PlayerControlManager Pause");
        IsControl = false;
        
        
        MonoSingleton<PlayerControlManager>.instance.UnsubscribeEvent();
    }

    public static void Resume()
    {
        if (IsControl || MonoSingleton<PlayerControlManager>.instance == null)
        {
            return;
        }

        A2X.Log("PlayerControlManager Resume");
        IsControl = true;

        MonoSingleton<PlayerControlManager>.instance.SubscribeEvent();
    }

    ///////////////////////////////////////////////////////////////////////////
    public void SubscribeEvent()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;

        EasyTouch.On_SimpleTap += On_SimpleTap;
        EasyTouch.On_DoubleTap += On_DoubleTap;

        EasyTouch.On_LongTapStart += On_LongTapStart;
        EasyTouch.On_LongTap += On_LongTap;
        EasyTouch.On_LongTapEnd += On_LongTapEnd;

        EasyTouch.On_SwipeStart += On_SwipeStart;
        EasyTouch.On_Swipe += On_Swipe;
        EasyTouch.On_SwipeEnd += On_SwipeEnd;

        EasyTouch.On_TouchStart2Fingers += On_TouchStart2Fingers;
        EasyTouch.On_Cancel2Fingers += On_Cancel2Fingers;

        EasyTouch.On_PinchIn += On_PinchIn;
        EasyTouch.On_PinchOut += On_PinchOut;
        EasyTouch.On_PinchEnd += On_PinchEnd;
    }

    public void UnsubscribeEvent()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;

        EasyTouch.On_SimpleTap -= On_SimpleTap;
        EasyTouch.On_DoubleTap -= On_DoubleTap;

        EasyTouch.On_LongTapStart -= On_LongTapStart;
        EasyTouch.On_LongTap -= On_LongTap;
        EasyTouch.On_LongTapEnd -= On_LongTapEnd;

        EasyTouch.On_SwipeStart -= On_SwipeStart;
        EasyTouch.On_Swipe -= On_Swipe;
        EasyTouch.On_SwipeEnd -= On_SwipeEnd;

        EasyTouch.On_TouchStart2Fingers -= On_TouchStart2Fingers;
        EasyTouch.On_Cancel2Fingers -= On_Cancel2Fingers;

        EasyTouch.On_PinchIn -= On_PinchIn;
        EasyTouch.On_PinchOut -= On_PinchOut;
        EasyTouch.On_PinchEnd -= On_PinchEnd;
    }

    ///////////////////////////////////////////////////////////////////////////

    int joystickTouchIndex = -1;
    /// <summary>
    /// Built once in Awake from named layers and used by both tap and hold raycasts.
    /// </summary>
    int layerMask;
    /// <summary>
    /// True from a touch start that issued a move until the touch is released or MoveStop is
    /// called.
    /// </summary>
    bool IsMoveTouch;
    float MoveTime;
    void On_TouchStart(Gesture gesture)
    {
        IsMoveTouch = SimpleTabRoutine(gesture);
        if(IsMoveTouch)
            MoveTime = Time.time;
    }
    
    void On_TouchDown(Gesture gesture)
    {
        // A hold re-raycasts at most once per 0.2 s after the last move. The 0.2 s is measured
        // from MoveTime.
        if(IsMoveTouch == true && Time.time - MoveTime > 0.2f)
        {
            if (BattleManager.IsBattle)
                return;

            if (!IsControl || Camera.main == null)
                return;

            if (gesture.touchCount != 1)
                return;

            Ray ray = Camera.main.ScreenPointToRay(gesture.position);
            RaycastHit hit;

            GameObject targetObj = null;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                targetObj = hit.collider.gameObject;
                EventManager.dispatchEvent("MoveToTouch_Start");

                if (targetObj.layer == LayerMask.NameToLayer("C_Ground"))
                {
                    if (ActorMoveController.IsNavMeshOver(hit.point) == false)
                    {
                        NavMeshHit navhit;
                        bool over = NavMesh.SamplePosition(hit.point, out navhit, 10.0f, NavMesh.AllAreas);
                        if (over)
                        {
                            // The 0.0f argument is passed to every hold-driven move. The tap path
                            // in SimpleTabRoutine omits it.
                            target.MoveToTouch(navhit.position, 0.0f);
                        }
                        else
                        {
                            A2X.Log("네비매쉬 없다");
                            return;
                        }

                    }
                    else
                    {
                        target.MoveToTouch(hit.point, 0.0f, () =>
                        {
                            // On arrival MoveTime is set back by 0.2 s. The next TouchDown then
                            // passes the delay check at once and retargets, for example Time.time
                            // 5.0 gives MoveTime 4.8.
                            MoveTime = (Time.time - 0.2f);
                        });
                        MoveTime = Time.time;
                    }

                    // Only ground hits are handled while holding. Other hits fall through to reset
                    // MoveTime and wait another 0.2 s.
                    return;
                }

            }
            MoveTime = Time.time;
        }
    }
    void On_TouchUp(Gesture gesture)
    {
        IsMoveTouch = false;
    }

    public void MoveStop()
    {
        IsMoveTouch = false;
    }
    //  Simpletao. A simple click (without swipe))
    void On_SimpleTap(Gesture gesture)
    {
    }

    // DoubleTap(start with the second finger touch)
    void On_DoubleTap(Gesture gesture)
    {
    }

    //LongTapStart. long tap detection(when recognition passed , the long tap(without swiping) on the down part of the time.)
    void On_LongTapStart(Gesture gesture)
    {
    }

    //LongTap. Long tap detection(without moving)
    void On_LongTap(Gesture gesture)
    {
    }

    //LongTapEnd. After tap detection (without moving)
    void On_LongTapEnd(Gesture gesture)
    {
    }

    //Swipestart. Working when start the swipe.
    void On_SwipeStart(Gesture gesture)
    {

    }
    // Swipe. Work during the swipe
    void On_Swipe(Gesture gesture)
    {
        if (MonoSingleton<PlayerControlManager>.instance.target) 
        {
            // Swipes from the finger stored as the joystick touch rotate the camera at half the
            // delta.
            if (joystickTouchIndex == gesture.fingerIndex)
            {
                followControls.RotationMoving(gesture.deltaPosition / 2);
            }
            else
            {
                followControls.RotationMoving(gesture.deltaPosition);
            }
        }
    }

    // Swipeend. End the Swipe.
    void On_SwipeEnd(Gesture gesture)
    {
        if (joystickTouchIndex == gesture.fingerIndex)
        {
            joystickTouchIndex = -1;
        }
    }

    void On_TouchStart2Fingers(Gesture gesture)
    {
        // Two fingers switch gesture recognition to pinch only, and the player stops with
        // FieldStand.
        EasyTouch.SetEnableTwist(false);
        EasyTouch.SetEnablePinch(true);

        if (target != null)
            target.FieldStand();
    }

    void On_PinchIn(Gesture gesture)
    {
        if (MonoSingleton<PlayerControlManager>.instance.target) 
        {
            // Zoom scales with frame time. Pinch-out passes the negated value, so the two gestures
            // zoom in opposite directions.
            float _value = Time.deltaTime * gesture.deltaPinch;
            followControls.ZoomInOut(_value);
        }
    }

    void On_PinchOut(Gesture gesture)
    {
        if (MonoSingleton<PlayerControlManager>.instance.target) 
        {
            float _value = Time.deltaTime * gesture.deltaPinch;
            followControls.ZoomInOut(-_value);
        }

    }
    void On_PinchEnd(Gesture gesture)
    {

    }
    void On_Cancel2Fingers(Gesture gesture)
    {
        EasyTouch.SetEnableTwist(false);
        EasyTouch.SetEnablePinch(false);
    }

    public static void ResetSkillZoom()
    {
        ChangeSkillZoom(false, 1.0f, true);
    }

    /// <summary>
    /// A direct call sets A_Dummy's scale at once. Otherwise its TweenScale plays, forward to
    /// zoomValue or backward to its from value.
    /// </summary>
    public static void ChangeSkillZoom(bool playForward, float zoomValue = 1.0f, bool isDirect = false)
    {
        if (isDirect)
        {
            if (a_Dummy != null && a_Dummy.transform != null)
            {
                a_Dummy.transform.localScale = Vector3.one * zoomValue;
            }
        }
        else if (A_Dummy != null)
        {
            TweenScale ts = A_Dummy.GetComponent<TweenScale>();
            if (ts != null)
            {
                if (playForward)
                {
                    ts.to = Vector3.one * zoomValue;
                }

                ts.Play(playForward, true);
            }
        }
    }

    Coroutine m_BattleCameraAnimtaionCoroutine;
    public static void ChangeBattleCamera(string type, bool direct = true)
    {
        // Choosing the current type does nothing, and the setting is stored before the view
        // changes.
        if (GameSetting.BattleCameraType == type)
            return;

        GameSetting.BattleCameraType = type;

        if(direct)
        {
            // A snap cancels any running interpolation and hides its progress indicator, which the
            // coroutine would otherwise hide.
            if (MonoSingleton<PlayerControlManager>.instance.m_BattleCameraAnimtaionCoroutine != null)
            {
                MonoSingleton<PlayerControlManager>.instance.StopCoroutine(MonoSingleton<PlayerControlManager>.instance.m_BattleCameraAnimtaionCoroutine);
                MonoSingleton<PlayerControlManager>.instance.m_BattleCameraAnimtaionCoroutine = null;
                WaitPrgs.hide();
            }

            // Both the battle and skill cameras copy the preset child named by type.
            Transform pos = camDummy.transform.FindChild(type);
            BattleCamera.transform.position = pos.position;
            BattleCamera.transform.rotation = pos.rotation;
            BattleCamera.transform.localScale = pos.localScale;

            Transform skillCamera = camDummy.transform.Find("S_Camera");
            skillCamera.position = pos.position;
            skillCamera.rotation = pos.rotation;
            skillCamera.localScale = pos.localScale;
        }
        else
        {
            Transform start = null;
            // The interpolation only has a start point for T1 and T2. Each one starts from the
            // other.
            if(type == "T2")
            {
                start = camDummy.transform.FindChild("T1");
            }
            else if(type == "T1")
            {
                start = camDummy.transform.FindChild("T2"); ;
            }

            Transform end = camDummy.transform.FindChild(type);
            MonoSingleton<PlayerControlManager>.instance.m_BattleCameraAnimtaionCoroutine = MonoSingleton<PlayerControlManager>.instance.StartCoroutine(MonoSingleton<PlayerControlManager>.instance.BattleCameraAnimtaion(start, end));
        }
    }

    IEnumerator BattleCameraAnimtaion(Transform start, Transform end)
    {
        WaitPrgs.show();
        // Example: with deltaTime 0.1, t is 0.33, 0.67 and then 1.0. Lerp clamps t at 1, so pos
        // reaches end.position and the loop ends after about 0.3 s.
        float pTime = 0.3f;
        float time = 0;
        Transform b_Camera = BattleCamera.transform;
        Transform s_Camera = camDummy.transform.Find("S_Camera");

        while (true)
        {
            time += Time.deltaTime;
            float t = time/pTime;

            Vector3 pos = Vector3.Lerp(start.position, end.position, t);
            Quaternion rot = Quaternion.Lerp(start.rotation, end.rotation, t);

            b_Camera.position = pos;
            b_Camera.rotation = rot;
            s_Camera.position = pos;
            s_Camera.rotation = rot;

            // Vector3 equality is approximate, so this ends once the position is within a tiny
            // distance of the end.
            if (pos == end.position)
            {
                break;
            }
            yield return null;
        }

        // Clearing the reference is what makes IsBattleCameraAnimtaion report false again.
        m_BattleCameraAnimtaionCoroutine = null;
        WaitPrgs.hide();
    }

    //      화면 변경중인지 확인
    public static bool IsBattleCameraAnimtaion()
    {
        if (MonoSingleton<PlayerControlManager>.instance == null)
            return false;

        // True while the interpolation coroutine reference is held, that is from its start until
        // it finishes or a snap cancels it.
        return MonoSingleton<PlayerControlManager>.instance.m_BattleCameraAnimtaionCoroutine != null;
    }

    public static void ShowSkillLayerCamera(bool isShow)
    {
        if (CamDummy == null)
            return;

        // The skill camera is looked up by name each call. The call does nothing if it or CamDummy
        // is absent.
        Transform sCam = CamDummy.transform.Find("S_Camera");
        if (sCam == null)
            return;

        sCam.gameObject.SetActive(isShow);
    }
}
