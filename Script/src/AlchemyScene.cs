/*
 * Keeps a single loaded instance of the additively loaded "Alchemy" scene and drives its animators
 * and camera. ExistCheckAndAction either runs an action now or loads the scene and stores the
 * action, which Start runs once after Awake has set Instance. CameraAni goes through that instance
 * to play a named legacy Animation clip on the scene camera, forward or reversed. The wait
 * indicator stays up until the clip's length has passed, and then the stored completion callback
 * runs. OnDestroy clears Instance, so a later check loads the scene again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class AlchemyScene : MonoBehaviour
{

    public GameObject BakeLight;
    public Camera m_Camera;
    public Animator m_Animator;

    public static AlchemyScene Instance { get; set; }

    /// <summary>
    /// Holds the action queued while the scene loads. Start invokes it and clears it. A second
    /// queued call made before the load finishes overwrites the first.
    /// </summary>
    private static System.Action created = null;

    /// <summary>
    /// If the instance exists, the action runs at once. Otherwise the scene loads additively and
    /// the action waits for Start in the new scene's AlchemyScene.
    /// </summary>
    public static void ExistCheckAndAction(System.Action action)
    {
        if (Instance == null)
        {
            SceneManager.LoadScene("Alchemy", LoadSceneMode.Additive);
            created = action;
        }
        else
        {
            if (action != null)
                action();
        }
    }

    /// <summary>
    /// Destroys the instance's object and unloads the scene; OnDestroy then clears Instance. Does
    /// nothing when no instance is loaded.
    /// </summary>
    public static void DestroyRoom()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            SceneManager.UnloadScene("Alchemy");
        }

    }

    public static void Show(bool isShow = true)
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(isShow);
        }
    }

    /// <summary>
    /// Blends into the named animator state and does nothing when no animator is assigned;
    /// RewindScene does the same for the idle state.
    /// </summary>
    public void StartScene()
    {
        if (m_Animator != null)
        {
            m_Animator.CrossFade("Alchemy_Start", 0.2f);
        }
    }
    
    public void RewindScene()
    {
        if (m_Animator != null)
        {
            m_Animator.CrossFade("Alchemy_Idle", 0.2f);
        }
    }

    public static Camera GetCamera()
    {
        if (Instance == null)
            return null;

        return Instance.m_Camera;
    }

    private void Awake()
    {
        AutoResolution.SetResolution(m_Camera);

        Instance = this;
		if(m_Animator != null)
		{
			AnimatorClipInfo[] clipInfo = m_Animator.GetCurrentAnimatorClipInfo(0);
			AnimatorStateInfo stateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
			AnimatorClipInfo[] clipInfoNext = m_Animator.GetNextAnimatorClipInfo(0);
			AnimatorStateInfo stateInfoNext= m_Animator.GetNextAnimatorStateInfo(0);
		}
    }

    /// <summary>
    /// Start runs after Awake has assigned Instance, so the queued action can already use GetCamera
    /// and the static helpers.
    /// </summary>
    void Start()
    {
        if (created != null)
        {
            created();
            created = null;
        }

    }

    void OnDestroy()
    {
        if (BakeLight != null)
        {
            Destroy(BakeLight);
        }

        Instance = null;


    }


    /// <summary>
    /// Needs m_Animator set and a CustomAnimationEvent on the animator's object, because both are
    /// used directly.
    /// </summary>
    public void OnSetResult(System.Action onResult)
    {
        CustomAnimationEvent endResultAnimationEvent = m_Animator.GetComponent<CustomAnimationEvent>();
        endResultAnimationEvent.Finish = onResult;
    }

    public enum CAM_ANI_TYPE
    {
          CAT_NONE
        , CAT_USER      // - 캐릭터 바라보기
        , CAT_ALLY      // - 동료 바라보기
        , CAT_FRIEND    // - 이웃 바라보기
    }
    /// <summary>
    /// Completion callback for the current camera sequence. A new sequence replaces any pending
    /// one, and onAniComplete clears it after calling it.
    /// </summary>
    private System.Action _OnStepCompleted = null;
    /// <summary>
    /// When the scene is not loaded this returns without starting anything and without calling the
    /// callback.
    /// </summary>
    public static void CameraAni(CAM_ANI_TYPE sequence, bool isReverse, System.Action On_StepCompleted = null)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.CameraSequence(sequence, isReverse, On_StepCompleted);
    }
    private static string GetAnimName(AlchemyScene.CAM_ANI_TYPE sequence)
    {
        switch (sequence)
        {
            case AlchemyScene.CAM_ANI_TYPE.CAT_USER: return "Hero_Camera";
            case AlchemyScene.CAM_ANI_TYPE.CAT_ALLY: return "Unit_Camera";
            case AlchemyScene.CAM_ANI_TYPE.CAT_FRIEND: return "Friend_Camera";
            default: return string.Empty;
        }
    }
    /// <summary>
    /// CAT_NONE completes at once without starting a coroutine; every other value maps to a camera
    /// clip name.
    /// </summary>
    private void CameraSequence(CAM_ANI_TYPE sequence, bool isReverse, System.Action On_StepCompleted = null)
    {   //< 종료 델리게이트 인계함.
        _OnStepCompleted = On_StepCompleted;
        if (sequence == CAM_ANI_TYPE.CAT_NONE) // call 박기 위해 굳이 이렇게 (결과 화면 띄울때 시간)
        {
            onAniComplete();
            return;
        }

        string Ani_Name = GetAnimName(sequence);
        StartCoroutine(userFocusCamera(isReverse, Ani_Name));
    }

    #region 작은 싸움 끝내기
    /// <summary>
    /// Hides the wait indicator, then runs and clears the stored callback.
    /// </summary>
    private void onAniComplete()
    {
        WaitPrgs.hide();
        if (_OnStepCompleted != null)
        {
            _OnStepCompleted();
        }
        _OnStepCompleted = null;
    }
    #endregion
    /// <summary>
    /// Reverse play uses speed -1 and sets time to the clip's end after Play, so the clip runs from
    /// its end back to zero. Completion is timed by adding Time.deltaTime against the clip length
    /// rather than polling the animation; for example, a 2 s clip completes on the first frame
    /// where the total reaches 2.
    /// </summary>
    private IEnumerator userFocusCamera(bool isReverse, string aniName)
    {
        WaitPrgs.show(false, false);

        Camera pcamera = GetCamera();
        Animation pAnimation = pcamera.GetComponent<Animation>();

        AnimationState anim = pAnimation[aniName];

        // - Anim Reverse Setting
        if (isReverse)
        {
            anim.speed = -1;
        }
        else
        {   // - Normal
            anim.speed = +1;
        }

        pAnimation.Play(aniName);

        float ticks = 0;
        float aniLength = anim.length;

        if (isReverse)
        {
            anim.time = aniLength;
        }

        while (true)
        {
            ticks += Time.deltaTime;
            if (ticks >= aniLength)
            {
                onAniComplete();
                break;
            }

            yield return null;
        }

    }
}
