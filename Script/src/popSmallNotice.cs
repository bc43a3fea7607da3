/*
 * Queues short toast notices in one shared popup and shows them one at a time. Each notice runs
 * Show (background scale tween), then ShowText after that tween's duration, a TimeCheck countdown
 * of the notice's time, Hide (alpha tween), and Next after that tween's duration. Next drops the
 * finished notice and either shows the next one or destroys the popup. Pop creates the instance on
 * first use and calls SetData, which starts the chain only when the queue grows from empty to one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class popSmallNotice : A2X_PopupBase
{
    /// <summary>
    /// Show always takes index 0, while Next removes the current notice by reference rather than by
    /// position.
    /// </summary>
    public System.Collections.Generic.List<NoticeData> m_TextList = new System.Collections.Generic.List<NoticeData>();

    public TweenScale m_BGScaleTween = null;
    public TweenAlpha m_TotalAlphaTween = null;

    public UIWidget m_TotalWidget = null;

    public UILabel m_MsgLabel = null;

    private NoticeData m_CurrentNotice = null;
    private StepTypes m_StepType = StepTypes.None;

    float m_ShowTime = 0.0f;

    enum StepTypes
    {
        None,   //처음상태
        Show,   //생김(애니메이션)
        Text,   //텍스트정보를 보여줌
        Hide,   //감춤(애니메이션)
        Finish, //없어짐 대기
    }


    public class NoticeData
    {
        public string text;
        public float time;
        public bool isDarkBG;
        public bool isSlideEffect;
    }

    public static popSmallNotice Instance = null;

    public static popSmallNotice Pop(string text, float popTime = 2.0f, bool isNow = false, bool isEach = false, bool isDarkBG = false, bool isSlideEffect = false)
    {
        if (Instance == null)
        {
            Instance = A2X_UI_Base.AddUIFromResource<popSmallNotice>("Prefabs/UI_Rsc/popSmallNotice");
        }

        Instance.SetData(text, popTime, isNow,isEach, isDarkBG, isSlideEffect);

        return Instance;
    }

    /// <summary>
    /// After queuing the text, raises this popup's panel depth above the given component.
    /// </summary>
    public static popSmallNotice Pop(MonoBehaviour under, string text, float popTime = 2.0f, bool isNow = false, bool isEach = false)
    {
        Instance = popSmallNotice.Pop(text, popTime, isNow, isEach);
        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, Instance.gameObject);
        }

        return Instance;

    }

    void Awake()
    {
        UseBackKey = false;

        // While PopSkillTitle is showing, the panel starts fully transparent.
        if (PopSkillTitle.Instance != null)
        {
            SetAlpha(0);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    /// <summary>
    /// Re-enabling restarts the countdown for the current notice, and because TimeCheck resets
    /// m_ShowTime, that notice gets its full time again.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (m_CurrentNotice != null)
        {
            StartCoroutine(TimeCheck(m_CurrentNotice.time));
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (m_CurrentNotice != null)
        {
            StopAllCoroutines();
        }
    }

    public void Show()
    {
        AudioLive.PlayFxMusic("pc_letter_new");

        m_CurrentNotice = m_TextList[0];

        m_MsgLabel.text = m_CurrentNotice.text;

        m_TotalWidget.alpha = 1;

        m_MsgLabel.gameObject.SetActive(false);

        UIWidget bg = m_BGScaleTween.GetComponent<UIWidget>();
        if (bg != null)
            bg.color = m_CurrentNotice.isDarkBG ? Color.black : Color.white;
        if (m_CurrentNotice.isSlideEffect)
            TweenPosition.Begin(m_TotalWidget.gameObject, m_BGScaleTween.duration, m_TotalWidget.transform.localPosition).from += Vector3.right * m_TotalWidget.width;

        m_BGScaleTween.PlayForward();

        DelayedCall.delayCall(m_BGScaleTween.duration, ShowText);

        m_StepType = StepTypes.Show;
    }

    public void Hide()
    {
        m_TotalAlphaTween.PlayForward();

        DelayedCall.delayCall(m_TotalAlphaTween.duration, Next);


        m_StepType = StepTypes.Hide;
    }

    public void Finish()
    {
        m_StepType = StepTypes.Finish;

        Destroy(gameObject);
    }

    public void ShowText()
    {
        m_StepType = StepTypes.Text;

        m_MsgLabel.gameObject.SetActive(true);

        StartCoroutine(TimeCheck(m_CurrentNotice.time));
    }

    /// <summary>
    /// Adds up scaled frame time, so a 2-second notice at 60 fps hides after about 120 frames.
    /// </summary>
    IEnumerator TimeCheck(float time)
    {
        m_ShowTime = 0.0f;
        while (m_ShowTime < time)
        {
            m_ShowTime += Time.deltaTime;
            yield return null;
        }

        Hide();
    }

    public void Next()
    {
        m_TextList.Remove(m_CurrentNotice);
        m_CurrentNotice = null;

        if (m_TextList.Count == 0)
        {
            Finish();
        }
        else
        {
            Show();
        }
    }

    public void SetData(string text,
        float popTime = 2.0f,
        bool isNow = false,
        bool isEach = false, // 중복허용
        bool isDarkBG = false,
        bool isSlideEffect = false
        )
    {
        NoticeData data = null;

        // Unless isEach allows duplicates, a text already in the queue is not added again; if it
        // is the notice on screen, resetting m_ShowTime restarts its countdown.
        if (isEach == false)
        {
            data = m_TextList.Find(t => t.text == text);

            if (data != null)
            {
                if (m_CurrentNotice == data)
                {
                    m_ShowTime = 0.0f;
                }
                return;
            }
        }

        data = new NoticeData();
        data.text = text;
        data.time = popTime;
        data.isDarkBG = isDarkBG;
        data.isSlideEffect = isSlideEffect;

        // isNow puts the notice at the front, so it is shown as soon as the current one finishes,
        // ahead of the rest.
        if (isNow)
        {
            m_TextList.Insert(0, data);
        }
        else
        {
            m_TextList.Add(data);
        }

        // Only the first queued notice starts the chain; later ones wait for Next.
        if (m_TextList.Count == 1)
        {
            Show();
        }
    }


    public void SetAlpha(float alpha)
    {
        UIPanel mPanel = GetComponent<UIPanel>();

        if (mPanel)
        {
            mPanel.alpha = alpha;
        }
    }
}
