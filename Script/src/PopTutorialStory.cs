using UnityEngine;

/// <summary>
/// Opening story shown to a new account while the assets download: pages of text (m_Pages, keys
/// of the localize table) advanced by tapping, with the download progress below. Closing
/// dispatches "PopTutorialStory OnDestroy".
/// </summary>
public class PopTutorialStory : A2X_PopupBase
{
	public static PopTutorialStory inst = null;

	public string[] m_Pages = new string[0];
	public UILabel m_lblStory;
	public UIProgressBar m_prgsLoading;
	public UILabel m_lblPrgsMsg;

	private int m_Page = -1;

	/// <summary>
	/// The open story, made from Resources when none is open. Without its prefab a bare one is
	/// made, which ends as soon as it starts.
	/// </summary>
	public static PopTutorialStory Get()
	{
		if (inst != null)
			return inst;
		PopTutorialStory pop = AddUIFromResource<PopTutorialStory>("Prefabs/UI_Rsc/PopTutorialStory");
		if (pop == null)
		{
			GameObject go = new GameObject("PopTutorialStory");
			if (NGUIScene.guiRoot != null)
				go.transform.parent = NGUIScene.guiRoot.transform;
			pop = go.AddComponent<PopTutorialStory>();
		}
		inst = pop;
		return pop;
	}

	/// <summary>
	/// Shows the download progress on the open story, if any.
	/// </summary>
	public static void LoadingPrgsInfo()
	{
		if (inst == null)
			return;
		if (inst.m_prgsLoading != null)
			inst.m_prgsLoading.value = ResourceDB.LoadingPrgs;
		if (inst.m_lblPrgsMsg != null)
			inst.m_lblPrgsMsg.text = ResourceDB.LoadingMsg;
	}

	void Awake()
	{
		UseBackKey = false;
		inst = this;
	}

	public void StartScript()
	{
		m_Page = -1;
		OnClickNext();
	}

	public void OnClickNext()
	{
		m_Page++;
		if (m_Pages == null || m_Page >= m_Pages.Length)
		{
			OnClosePopup();
			return;
		}
		if (m_lblStory != null)
			m_lblStory.text = LocalizeManager.Translate(m_Pages[m_Page]);
	}

	public override void OnClosePopup()
	{
		Destroy(gameObject);
	}

	public override void OnClickDimmed(GameObject kBtn)
	{
		OnClickNext();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (inst == this)
			inst = null;
		EventManager.dispatchEvent("PopTutorialStory OnDestroy");
	}
}
