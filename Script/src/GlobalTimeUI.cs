using UnityEngine;

public class GlobalTimeUI : MonoBehaviour 
{
	public UILabel DelayTimeLabel;
	public UILabel HideLabel;

	public UILabel GlobalTimeLabel;

	private UIButton m_DelayTimeBtn;
	private UIButton m_HideBtn;

	private TweenScale m_delayTimeTS;
	private TweenScale m_hideTS;

    private TweenColor m_hideTC;

    public void Awake()
    {
        if (A2X.isLog() == false)
        {
            Destroy(this.gameObject);
        }
    }

	public void Start()
	{
        if (DelayTimeLabel)
        {
		    m_delayTimeTS = DelayTimeLabel.GetComponent<TweenScale>();
		    m_DelayTimeBtn = DelayTimeLabel.GetComponent<UIButton>();
        }

        if (HideLabel)
        {   
            m_hideTS = HideLabel.GetComponent<TweenScale>();
            m_HideBtn = HideLabel.GetComponent<UIButton>();

            m_hideTC = HideLabel.GetComponent<TweenColor>();
        }
	}

	public void Update()
	{
		if (WebSocket.lobbyClient != null)
		{
			if (DelayTimeLabel.gameObject.activeSelf == true)
			{
				SetDelayTime();
			}
			else if (HideLabel.gameObject.activeSelf == true)
			{
				SetDelayProcessColor();
			}

#if LIVE
#else
            if(GameSetting.IsFPS)
            {
                GlobalTimeLabel.text = string.Format("{0:F1}", WebSocket.lobbyClient.GlobalTime);
            }
#endif
		}
	}

	public void OnClickDelayTimeLabel() // 딜레이 프로세스 숨기기
	{
		m_delayTimeTS.from = Vector3.one;
		m_delayTimeTS.to = Vector3.zero;			
		
		m_delayTimeTS.ResetToBeginning();
        m_delayTimeTS.PlayForward(false);
		m_delayTimeTS.SetOnFinished(OnDelayTimeClickFinished);
		
		m_DelayTimeBtn.enabled = false; 
	}

	public void OnDelayTimeClickFinished()
	{
		m_delayTimeTS.onFinished.Clear();

		NGUITools.SetActive(DelayTimeLabel.gameObject, false);		
		NGUITools.SetActive(HideLabel.gameObject, true);

		m_hideTS.from = Vector3.zero;
		m_hideTS.to = Vector3.one;
		m_hideTS.ResetToBeginning();
		m_hideTS.PlayForward(false);
		m_hideTS.SetOnFinished(OnShowHideLabel);		
	}

	public void OnShowHideLabel()
	{
		m_HideBtn.enabled = true;		
		m_hideTS.onFinished.Clear();
	}

	public void OnClickHideLabel() // 딜레이 프로세스 보이기
	{
		m_hideTS.from = Vector3.one;
		m_hideTS.to = Vector3.zero;
		m_hideTS.ResetToBeginning();
		m_hideTS.PlayForward(false);
		m_hideTS.SetOnFinished(OnHideLabelClickFinished);

		m_HideBtn.enabled = false;
	}

	public void OnHideLabelClickFinished()
	{		
		m_hideTS.onFinished.Clear();

		NGUITools.SetActive(HideLabel.gameObject, false);
		NGUITools.SetActive(DelayTimeLabel.gameObject, true);
		
		m_delayTimeTS.from = Vector3.zero;
		m_delayTimeTS.to = Vector3.one;
		m_delayTimeTS.ResetToBeginning();
		m_delayTimeTS.PlayForward(false);
		m_delayTimeTS.SetOnFinished(OnShowDelayTimeLabel);
	}

	public void OnShowDelayTimeLabel()
	{
		m_DelayTimeBtn.enabled = true;
		m_delayTimeTS.onFinished.Clear();
	}

	private void SetDelayTime()
	{
		int currentPing = Mathf.RoundToInt(WebSocket.lobbyClient.ServerPing * 1000);
		DelayTimeLabel.color = DelayColor(currentPing);
		DelayTimeLabel.text = string.Format("{0}(ms)", currentPing);
	}

	private void SetDelayProcessColor()
	{
		int currentPing = Mathf.RoundToInt(WebSocket.lobbyClient.ServerPing * 1000);
		HideLabel.color = DelayColor(currentPing);

		m_hideTC.from = HideLabel.color;
	}

	private Color DelayColor(int nPing)
	{
		if (nPing < 500)
		{
			return Color.green;
		}
		else if (nPing < 1000)
		{
			return Color.yellow;
		}
		else
		{
			return Color.red;
		}
	}
}
