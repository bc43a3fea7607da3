/*
 * Manages an additively loaded "Forge" scene through one static Instance. Callers go through
 * ExistCheckAndAction, which either runs their action at once or loads the scene and defers the
 * action until the new instance's Start. Awake registers the instance and OnDestroy clears it, so
 * while no scene is loaded the static helpers do nothing or return null. Camera animations run as
 * a coroutine that reports completion through one stored callback, while animator crossfades and
 * an animation-event hook drive the forge sequence itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class ForgeScene : MonoBehaviour
{
	public GameObject BakeLight;
	public Camera m_Camera;
	public Animator m_Animator;

	public static ForgeScene Instance { get; set; }   //< 내 개체

    /// <summary>
    /// Action deferred until the loaded scene's instance reaches Start; only one is held, so a
    /// later store replaces an earlier one.
    /// </summary>
    private static System.Action created = null;
    public static void ExistCheckAndAction(System.Action action)
    {
        if (ForgeScene.Instance == null)
        {
            SceneManager.LoadScene("Forge", LoadSceneMode.Additive);
            created = action;
        }
        else
        {
            if (action != null)
                action();
        }
    }

    /// <summary>
    /// Destroying the instance object triggers OnDestroy, which destroys the bake light and clears
    /// Instance, before the scene itself is unloaded.
    /// </summary>
    public static void DestroyRoom()
    {
        if (ForgeScene.Instance != null)
        {
            Destroy(ForgeScene.Instance.gameObject);
            SceneManager.UnloadScene("Forge");
        }
    }

    public static void Show(bool isShow)
    {
        if (ForgeScene.Instance != null)
            ForgeScene.Instance.gameObject.SetActive(isShow);
    }

    public void StartScene()
    {
        if (m_Animator != null)
            m_Animator.CrossFade("Alchemy_Start", 0.2f);
    }

    public void RewindScene()
    {
        if (m_Animator != null)
            m_Animator.CrossFade("Alchemy_Idle", 0.2f);
    }

	public static Camera GetCamera()
	{
		if (ForgeScene.Instance == null)
			return null;

		return ForgeScene.Instance.m_Camera;
	}

	void Awake()
	{
		AutoResolution.SetResolution(m_Camera);

		// Registering Instance in Awake lets the static helpers find the scene before Start runs
		// the deferred action.
		Instance = this;

		if (m_Animator != null)
		{
			AnimatorClipInfo[] Clips = m_Animator.GetCurrentAnimatorClipInfo(0);
			AnimatorStateInfo StateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);

			AnimatorClipInfo[] NextClips = m_Animator.GetNextAnimatorClipInfo(0);
			AnimatorStateInfo NextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);
		}
    }

    void Start()
    {
        // Runs the deferred action, refreshes shaders on the object named Forge, then clears the
        // action so it runs only once.
        if (ForgeScene.created != null)
        {
            ForgeScene.created();
			AssetBundleManager.RefreshShader(GameObject.Find("Forge"));
            ForgeScene.created = null;
        }
    }

	void OnDestroy()
	{
		if (BakeLight != null)
			GameObject.Destroy(BakeLight);

		Instance = null;
	}

	public enum CAM_ANI_TYPE
	{
		CAT_NONE = 0,
		CAT_USER,
		CAT_ALLY,
		CAT_FRIEND,
	}

    /// <summary>
    /// Requires m_Animator and a CustomAnimationEvent on its object; the callback is stored there
    /// as Finish, replacing any earlier one.
    /// </summary>
    public void OnSetResult(System.Action onResult)
    {
        CustomAnimationEvent cAE = m_Animator.GetComponent<CustomAnimationEvent>();
        cAE.Finish = onResult;
    }

    public static void CameraAni(CAM_ANI_TYPE sequence, bool isReverse, System.Action On_StepCompleted = null)
    {
        if (ForgeScene.Instance == null)
            return;

        ForgeScene.Instance.CameraSequence(sequence, isReverse, On_StepCompleted);
    }

	static string GetAnimName(CAM_ANI_TYPE sequence)
	{
		switch(sequence)
		{
		case CAM_ANI_TYPE.CAT_USER:		return "Hero_Camera";
		case CAM_ANI_TYPE.CAT_ALLY:		return "Unit_Camera";
		case CAM_ANI_TYPE.CAT_FRIEND:	return "Friend_Camera";
		}
		return string.Empty;
	}

	/// <summary>
	/// The callback is stored first so CAT_NONE can report completion at once without playing
	/// anything; a call made while a camera animation is running replaces the pending callback.
	/// </summary>
	void CameraSequence(CAM_ANI_TYPE sequence, bool isReverse, System.Action On_StepCompleted = null)
	{
        _OnStepCompleted = On_StepCompleted;

		if(sequence == CAM_ANI_TYPE.CAT_NONE)
		{
			onAniComplete();
			return;
		}

		string aniName = GetAnimName(sequence);
		StartCoroutine(this.userFocusCamera(isReverse, aniName));
	}

    System.Action _OnStepCompleted = null;
    /// <summary>
    /// Hides the wait indicator shown by userFocusCamera and clears the callback after invoking it,
    /// so each callback fires at most once.
    /// </summary>
    void onAniComplete()
    {
        WaitPrgs.hide();

        if (_OnStepCompleted != null)
            _OnStepCompleted();

        _OnStepCompleted = null;
    }

	/// <summary>
	/// Reverse playback uses speed -1 and starts at the clip's end. Completion is timed by summing
	/// frame deltas: for a 1.5 s clip it fires on the first frame where elapsed time reaches 1.5 s.
	/// </summary>
	IEnumerator userFocusCamera(bool isReverse, string aniName)
	{
		WaitPrgs.show(false);

		Camera pcamera = ForgeScene.GetCamera();
		Animation pAnimation = pcamera.GetComponent<Animation>();

		AnimationState anim = pAnimation[aniName];
		if(isReverse)
			anim.speed = -1f;
		else
			anim.speed = 1f;

		pAnimation.Play(aniName);

		float t = 0f;
		float l = anim.length;

		if(isReverse)
			anim.time = l;

		while(true)
		{
			t += Time.deltaTime;
			if(t >= l)
			{
				onAniComplete();
				break;
			}

			yield return null;
		}
	}
}
