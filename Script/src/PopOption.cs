using System.Collections;
using UnityEngine;

/// <summary>
/// Options screen opened on one tab ("account", "support", "etc_info"); closing dispatches
/// "PopOption destroy". LoadAllyVoice downloads the allies' voice bundle.
/// </summary>
public class PopOption : A2X_PopupBase
{
	private const string VoiceBundle = "voice_ally";

	public GameObject[] m_Tabs;

	public static PopOption Pop(string tab)
	{
		PopOption pop = AddUI<PopOption>("Prefabs/In_Asset/NGUI/Lobby/PopOption");
		pop.ShowTab(tab);
		return pop;
	}

	/// <summary>
	/// Shows the tab whose object has the name; the others are hidden.
	/// </summary>
	public void ShowTab(string tab)
	{
		foreach (GameObject go in m_Tabs)
			go.SetActive(go.name == tab);
	}

	public static void LoadAllyVoice(GameObject under)
	{
		if (ResourceDB.isLoadedAssetBundle(VoiceBundle, true))
			return;
		UI_Utill.Get().StartCoroutine(LoadVoice());
	}

	private static IEnumerator LoadVoice()
	{
		WaitPrgs.show(true, true);
		WWW www = new WWW(ResourceDB.GetUrl(VoiceBundle));
		while (!www.isDone)
			yield return null;
		WaitPrgs.hide();

		if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
		{
			PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_CannotConnect"), PopTitleMsgBox.MT_OK);
			yield break;
		}
		MonoSingleton<AssetBundleManager>.instance.AddBundle(VoiceBundle, www.assetBundle);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.dispatchEvent("PopOption destroy");
	}
}
