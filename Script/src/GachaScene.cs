/*
 * Drives the additively loaded "Summon_02" summon scene through one static Instance, loaded on
 * demand by ExistCheckAndAction, which defers the caller's action until Start. StartGacha turns
 * each drawn result into a marble whose prefab depends on its grade, then staggers their start
 * animations; GachaResult then reveals them one by one by index. m_ballList is the shared state:
 * its order matches the result list, and entries destroyed during reveal stay as null slots.
 * Animation-event callbacks go onto a GachAniEvent on the animator's object, and OnDestroy undoes
 * the character move and ally hiding done here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GachaScene : Scene
{
	public GameObject BakeLight;
	public Camera m_Camera;
	public Animator m_Animator;
	public Transform m_dummyForBall;
	public Transform m_dummyForChar;
    public List<GameObject> m_RefreshShaderObjects;
    /// <summary>
    /// Delay in seconds between successive marble start animations.
    /// </summary>
    static public float ballCreateGapSec = 0.19f;

	public static GachaScene Instance { get; set; }   //< 내 개체

	CAlly m_attachAlly = null;
	/// <summary>
	/// Position of the attached ally before SetCharacter moved it; OnDestroy puts it back.
	/// </summary>
	Vector3 m_saveCharPos;

	/// <summary>
	/// One marble per result, in StartGacha's input order; GachaResult leaves destroyed entries as
	/// null so later indices stay valid.
	/// </summary>
	[HideInInspector]
	public List<GameObject> m_ballList = new List<GameObject>();

    /// <summary>
    /// Action deferred until the loaded scene's instance reaches Start; only the latest stored
    /// action is kept.
    /// </summary>
    private static System.Action created = null;
    public static void ExistCheckAndAction(System.Action action)
    {
        if (GachaScene.Instance == null)
        {
            SceneManager.LoadScene("Summon_02", LoadSceneMode.Additive);
            created = action;
        }
        else
        {
            if (action != null)
                action();
        }
    }

    public static void DestroyRoom()
    {
        if (GachaScene.Instance != null)
        {
            Destroy(GachaScene.Instance.gameObject);
            SceneManager.UnloadScene("Summon_02");
        }
    }

    public static void Show(bool isShow)
    {
        if (GachaScene.Instance != null)
            GachaScene.Instance.gameObject.SetActive(isShow);
    }

    void Start()
	{
        // Sets the idle state with no blend, runs and clears the deferred action, then initializes
        // with no completion callback.
        m_Animator.CrossFade("Summon_Idle", 0.0f);
		if (GachaScene.created != null)
        {
            GachaScene.created();
            GachaScene.created = null;
        }

		foreach(GameObject obj in m_RefreshShaderObjects)
		{

		}

		Initialize(null);
    }

	/// <summary>
	/// Ids hold different things per gachaID: string keys into the ally data for "Ally" and
	/// "Collabo", WeaponItem for "Weapon", and AccessoryItem or ArmorItem for "Armor"; any other
	/// gachaID adds no marbles. Allies hidden here stay hidden until OnDestroy unhides them.
	/// </summary>
	public void StartGacha(List<object> Ids,string gachaID)
	{
		if (m_Animator != null)
			m_Animator.CrossFade("Summon_Start", 0.06f);

		PlayerAllyCharacterList.HideAll(true);

        // Old marbles are cleared first so positions in m_ballList match positions in Ids.
        Instance.ClearBall();

        for (int i = 0; i < Ids.Count; i++)
        {
			if(gachaID == "Ally" || gachaID == "Collabo")
			{
				AllyCharacterInfo data =  GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData((string)Ids[i]);
                Instance.AddBall(data.Grade);
			}
            else if (gachaID == "Weapon")
            {
                WeaponItem data = (WeaponItem)Ids[i];
                WeaponInfo info = (WeaponInfo)data.GetStaticInfo();
                Instance.AddBall(info.Grade);
            }
            else if (gachaID == "Armor")
            {
                // An armor draw can mix accessories and armor, so each entry is checked by type;
                // anything that is not an AccessoryItem is cast to ArmorItem.
                if (Ids[i] is AccessoryItem)
                {
                    AccessoryItem data = (AccessoryItem)Ids[i];
                    AccessoryInfo info = (AccessoryInfo)data.GetStaticInfo();

                    Instance.AddBall(info.Grade);
                }
                else
                {
                    ArmorItem data = (ArmorItem)Ids[i];
                    ArmorInfo info = (ArmorInfo)data.GetStaticInfo();
                    Instance.AddBall(info.Grade);
                }
            }
        }

        StartCoroutine(StartMarbleAni());
	}

    /// <summary>
    /// Starts one marble per gap: with 10 marbles, the last starts 9 × 0.19 = 1.71 s after the
    /// first.
    /// </summary>
    IEnumerator StartMarbleAni()
    {
        for(int i=0; i<m_ballList.Count; ++i)
        {
            m_ballList[i].GetComponent<Animation>().Play("Marble_Ani");
            yield return new WaitForSeconds(ballCreateGapSec);
        }
    }

	/// <summary>
	/// Index 0 destroys nothing. For index 2, the marble at 1 is destroyed and its slot nulled,
	/// then the marble at 2 plays its reveal. index must be less than the marble count.
	/// </summary>
	public void GachaResult(int index)
	{
        if(index >= 1)
		{
            Destroy(m_ballList[index-1]);
            m_ballList[index-1] = null;
		}

        if (m_Animator != null)
            m_Animator.CrossFade("Summon_Result", 0.1f);

		m_ballList[index].GetComponent<Animation>().Play("Marble_Ani2");
	}

	/// <summary>
	/// Saves the ally's current position so OnDestroy can restore it, then moves the ally onto the
	/// character anchor.
	/// </summary>
	public void SetCharacter(CAlly ally)
	{
		m_attachAlly = ally;
		m_saveCharPos = m_attachAlly.transform.position;
		m_attachAlly.transform.position = m_dummyForChar.position;
	}

	public void EvolveResult()
	{
		DelayedCall.delayCall(0.02f, delegate {
            if (m_Animator != null)
                m_Animator.CrossFade("Evolve_Result", 0.1f);
        });
	}

    public void StopAnimation()
    {
        if (m_Animator != null)
            m_Animator.CrossFade("Summon_Idle2", 0.001f);
    }

    /// <summary>
    /// Returns to idle and removes all marbles, ready for another StartGacha.
    /// </summary>
    public void RewindScene()
    {
        if (m_Animator != null)
            m_Animator.CrossFade("Summon_Idle", 0.01f);

        ClearBall();
    }

    /// <summary>
    /// Skips null slots left by GachaResult, then empties the list.
    /// </summary>
    public void ClearBall()
    {
        for (int i = 0; i < this.m_ballList.Count; i++)
        {
            if (m_ballList[i] != null)
                Destroy(m_ballList[i]);
        }
        m_ballList.Clear();
    }

	/// <summary>
	/// Grades 1 and 2 share Marble_01, 3 uses Marble_02 and 4 uses Marble_03; every other value,
	/// including 0 or 5, falls through to Marble_04. The marble is parented under the ball anchor
	/// and appended to m_ballList.
	/// </summary>
	public void AddBall(int type)
	{
		GameObject pBall = null;
		if(type == 1 || type == 2)
		{
			pBall = GameObject.Instantiate((GameObject)ResourceDB.GetResource("Prefabs/In_Asset/Effect/Gacha/Marble_01"));
		}
		else if(type == 3)
		{
			pBall = GameObject.Instantiate((GameObject)ResourceDB.GetResource("Prefabs/In_Asset/Effect/Gacha/Marble_02"));
		}
		else if(type == 4)
		{
			pBall = GameObject.Instantiate((GameObject)ResourceDB.GetResource("Prefabs/In_Asset/Effect/Gacha/Marble_03"));
		}
		else
		{
			pBall = GameObject.Instantiate((GameObject)ResourceDB.GetResource("Prefabs/In_Asset/Effect/Gacha/Marble_04"));
		}

		pBall.transform.parent = this.m_dummyForBall;
		this.m_ballList.Add(pBall);
	}

	#region 카메라 액션

	public static Camera GetCamera()
	{
		if (GachaScene.Instance == null)
			return null;

		return GachaScene.Instance.m_Camera;
	}


	#endregion


	void Awake()
	{
		AutoResolution.SetResolution(m_Camera);

		// Registering Instance in Awake lets ExistCheckAndAction and the other static helpers find
		// the scene before Start runs.
		Instance = this;

		if (m_Animator != null)
		{
			AnimatorClipInfo[] Clips = m_Animator.GetCurrentAnimatorClipInfo(0);
			AnimatorStateInfo StateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);

			AnimatorClipInfo[] NextClips = m_Animator.GetNextAnimatorClipInfo(0);
			AnimatorStateInfo NextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);
		}
    }

	/// <summary>
	/// Undoes this scene's changes outside itself: restores any ally moved by SetCharacter and
	/// unhides the ally list hidden in StartGacha.
	/// </summary>
	void OnDestroy()
	{
		if (BakeLight != null)
			GameObject.Destroy(BakeLight);

		if(this.m_attachAlly != null)
		{
			m_attachAlly.transform.position = m_saveCharPos;
			m_attachAlly = null;
		}

		PlayerAllyCharacterList.HideAll(false);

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
    /// Requires m_Animator with a GachAniEvent on its object; each of these setters replaces the
    /// callback stored before.
    /// </summary>
    public void OnStartEnd(System.Action onResult)
    {
        GachAniEvent cAE = m_Animator.GetComponent<GachAniEvent>();
        cAE.onGachaStartEnd = onResult;
    }

    public void OnOneGachaEnd(System.Action onResult)
    {
        GachAniEvent cAE = m_Animator.GetComponent<GachAniEvent>();
        cAE.onGachaOneEnd = onResult;
    }

	/// <summary>
	/// Writes the same onGachaOneEnd slot as OnOneGachaEnd, so whichever is called last decides
	/// what runs; the wrapper makes a null onResult do nothing.
	/// </summary>
	public void OnEvolveEnd(System.Action onResult)
	{
		GachAniEvent cAE = m_Animator.GetComponent<GachAniEvent>();
		cAE.onGachaOneEnd = delegate {
			if(onResult != null)
				onResult();
			};
	}

    public static void CameraAni(CAM_ANI_TYPE sequence, bool isReverse, System.Action On_StepCompleted = null)
    {
        if (GachaScene.Instance == null)
            return;

        GachaScene.Instance.CameraSequence(sequence, isReverse, On_StepCompleted);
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
	/// The callback is stored first so CAT_NONE can report completion at once; a call made while a
	/// camera animation is running replaces the pending callback.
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
    /// Hides the wait indicator and clears the callback after invoking it, so each callback fires
    /// at most once.
    /// </summary>
    void onAniComplete()
    {
        WaitPrgs.hide();

        if (_OnStepCompleted != null)
            _OnStepCompleted();

        _OnStepCompleted = null;
    }

	/// <summary>
	/// With isReverse the clip runs at speed -1 from its end. Completion comes from summed frame
	/// time: a 2 s clip completes on the first frame where elapsed time reaches 2 s.
	/// </summary>
	IEnumerator userFocusCamera(bool isReverse, string aniName)
	{
		WaitPrgs.show(false);

		Camera pcamera = GachaScene.GetCamera();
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
