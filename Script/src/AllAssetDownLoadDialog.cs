/*
 * Shows how much asset bundle data is missing and, on request, downloads the bundles one after
 * another with a progress bar. Awake starts a coroutine that fetches the bundle version and
 * control data before Init totals the sizes. The download button stays grayed until that finishes
 * and some bundle is found not yet loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllAssetDownLoadDialog : A2X_PopupBase
{
	public GameObject m_DownloadReadyPanel;
	public GameObject m_DownloadPanel;
	public UIButton m_button;
	public UILabel m_FileSize;
	public UIProgressBar m_ProgressBar;
	public UILabel m_ProgressLabel;

	private float m_TotalFileSize;
	private float m_DownloadFileSize;
	private List<string> m_BundleNames = new List<string>();
	private const float MB = 1024f * 1024f;

	public static void Create()
	{
		string resName = "Prefabs/UI_Rsc/Login/DownloadAll";
		A2X_UI_Base.AddUIFromResource<AllAssetDownLoadDialog>(resName);
	}

	void Awake()
	{
		StartCoroutine(DownloadBundle());
		UI_Utill.SetGrayScale(m_button.gameObject, true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	IEnumerator DownloadBundle()
	{
		yield return StartCoroutine(ResourceDB.instance.GetAssetBundleVersion());
		yield return StartCoroutine(ResourceDB.instance.ReadBundleControlsData());

		Init();
	}

	void Init()
	{
		// Sizes are summed over all bundle contents and over those not yet loaded, then shown in
		// MB with one decimal; 52428800 bytes shows as 50.0.
		float nTotal = 0f;
		float nRedownloadTotal = 0f;
		foreach (BundleContent bc in AssetBundleManager.bundleControls.bundleContents)
		{
			nTotal += bc.dataSize;
			if (!ResourceDB.isLoadedAssetBundle(bc.bundleName))
				nRedownloadTotal += bc.dataSize;
		}

		if (nRedownloadTotal <= 0)
		{
			m_FileSize.text = LocalizeManager.Translate("KEY_CompleteDownload2");
		}
		else
		{
			m_TotalFileSize = nTotal;
			m_DownloadFileSize = nRedownloadTotal;

			float fTotal = nTotal / MB;
			float fRedownloadTotal = nRedownloadTotal / MB;
			m_FileSize.text = LocalizeManager.Translate("KEY_DownLoadFileSize", fRedownloadTotal.ToString("N1"), fTotal.ToString("N1"));

			m_button.enabled = true;
			UI_Utill.SetGrayScale(m_button.gameObject, false);
		}
	}

	public void OnBtnDownload()
	{
		m_DownloadReadyPanel.SetActive(false);
		m_DownloadPanel.SetActive(true);

		StartCoroutine(OnProgress());
	}

	IEnumerator OnProgress()
	{
		// Sum of the sizes of bundles already passed, whether loaded earlier or just downloaded,
		// so the bar starts at the already loaded share.
		float nSumCurrent = 0f;

		foreach (BundleContent bc in AssetBundleManager.bundleControls.bundleContents)
		{
			bool bRe = false;

			while (!ResourceDB.isLoadedAssetBundle(bc.bundleName))
			{
				ResourceDB.instance.DownloadCoroutine(bc.bundleName, bc.bundleName, (prog) =>
					{
						// Progress is the passed sum plus this bundle's fraction: 30 MB passed and
						// a 10 MB bundle at 0.5 gives 35 MB.
						float nCurent = prog * bc.dataSize;
						float nSumcurrent2 = nSumCurrent + nCurent;
						SetProgress(nSumcurrent2);

						bRe = true;
					},
					() =>
					{
						// When the second callback runs, all coroutines stop, and Init and
						// OnProgress restart from the first bundle, skipping those now loaded.
						StopAllCoroutines();
						Init();
						StartCoroutine(OnProgress());

						bRe = false;
					});

				while (!bRe)																		// 다운로드가 시작할 때까지 대기
					yield return null;

				while (!ResourceDB.isLoadedAssetBundle(bc.bundleName))								// 다운로드가 끝마칠 때 까지 대기
				{
					yield return null;
				}
			}

			nSumCurrent += bc.dataSize;
		}
	}

	private void SetProgress(float current)
	{
		// Clamped so the label and bar never pass the total.
		if (current > m_TotalFileSize)
			current = m_TotalFileSize;

		float fNow = current / MB;
		float fTotal = m_TotalFileSize / MB;
		m_ProgressLabel.text = string.Format("{0} / {1}", fNow.ToString("N1"), fTotal.ToString("N1"));
		m_ProgressBar.value = current / m_TotalFileSize;
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
