/*
 * A debug overlay that fills labels each frame with frame-rate, memory and device readings from
 * the AFPSCounter singleton. It also offers buttons that switch frame-rate forcing on or off and
 * pick the forced rate. Create builds one shared panel from a prefab and opens it, and Toggle
 * relies on Create before flipping the info group with a static flag. The info group and the
 * control group are separate objects: showing or hiding info always hides the controls, while
 * OnClick_OpenControl flips the controls alone.
 */
using System;
using UnityEngine;

public class GameInfoPanel : Panel
{
	public GameObject pnlInfos;
	public GameObject pnlControl;

	public UILabel lbl_FpsCount;
	public UILabel lbl_MemoryInfo;
	public UILabel lbl_DeviceInfo;
	public UILabel lbl_ForceRate;

	/// <summary>
	/// Static, so it outlives any single panel; it is reset to false only when Create builds a new
	/// instance.
	/// </summary>
	static bool isOpenGameInfo = false;
	bool isForceRate = false;

	private string vsync = string.Empty;

	/// <summary>
	/// A destroyed panel compares equal to null under Unity's object comparison, so Create rebuilds
	/// it from the prefab.
	/// </summary>
	static GameInfoPanel pnlGameInfo = null;
	public static GameInfoPanel Create()
	{
		// A single instance is created on first use and reused after that. The static flag starts
		// closed whenever a new instance is made.
		if (pnlGameInfo == null)
		{
			GameObject prefab = NGUIScene.AddChild("Prefabs/In_Asset/UI/Common/panelGameInfo");
			pnlGameInfo       = prefab.GetComponent<GameInfoPanel>();
			isOpenGameInfo    = false;
		}

		// Open runs on every Create call, including reuse, so each Toggle also reopens the panel.
		pnlGameInfo.Open();
		return pnlGameInfo;
	}

	public static void Toggle()
	{
		GameInfoPanel info = GameInfoPanel.Create();

		// The static flag follows the visible state, so the same call alternates between showing
		// and hiding the info panel.
		if (isOpenGameInfo == false)
		{
			info.OpenInfo();
			isOpenGameInfo = true;
		}
		else
		{
			info.CloseInfo();
			isOpenGameInfo = false;
		}
	}

	void Update()
	{
		int update_value = CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.fpsCounter.lastAverageValue;
		lbl_FpsCount.text =
			"FPS: " + CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.fpsCounter.lastValue
			+ "  AVG: " + update_value
			+ "\nMIN: " + CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.fpsCounter.lastMinimumValue
			+ "  MAX: " + CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.fpsCounter.lastMaximumValue;

		if (CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.memoryCounter.PreciseValues)
		{
			// Byte counts are divided by 1048576 to show megabytes, e.g. 52428800 shows as 50; the
			// other branch prints the counter values unchanged.
			lbl_MemoryInfo.text = 
			"Memory(Total):  " + (float)CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.memoryCounter.lastTotalValue / 1048576f
			+ "\nMemory(Alloc):  " + (float)CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.memoryCounter.lastAllocatedValue / 1048576f
			+ "\nMemory(Mono):  " + CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.memoryCounter.lastMonoValue / 1048576f;
		}
		else
		{		
			lbl_MemoryInfo.text =
			"Memory(Total):  " + CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.memoryCounter.lastTotalValue
			+ "\nMemory(Alloc):  " + CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.memoryCounter.lastAllocatedValue
			+ "\nMemory(Mono):  " + CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.memoryCounter.lastMonoValue;
		}

		// The label shows VSync OFF while a frame rate is being forced.
		if (isForceRate)
		{
			vsync = "OFF";
		}
		else
		{
			vsync = "ON";
		}
			lbl_DeviceInfo.text = CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.deviceInfoCounter.lastValue;
			lbl_ForceRate.text = " VSync " + vsync + ",   " +
				CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.fpsCounter.lastValue + " fps";
	}

	public void OpenInfo()
	{
		pnlInfos.SetActive(true);
		pnlControl.SetActive(false);		
	}

	public void CloseInfo()
	{
		pnlInfos.SetActive(false);
		pnlControl.SetActive(false);
	}

	public void OnClick_OpenControl()
	{
		if (pnlControl.activeSelf == true)
		{
			pnlControl.SetActive(false);
		}
		else
		{
			pnlControl.SetActive(true);
		}
	}

	/// <summary>
	/// Hides only the control group and leaves the info group as it is.
	/// </summary>
	public void OnClick_CloseControl()
	{
		pnlControl.SetActive(false);
	}

	/// <summary>
	/// Only switches forcing on or off; the target rate is set separately by the buttons below, in
	/// any order.
	/// </summary>
	public void OnClick_BtnForceRate()
	{
		isForceRate = !isForceRate;
		CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForceFrameRate = isForceRate;
	}

	public void OnClick_BtnDefault()
	{
		// -1 takes back the forced rate, restoring the default.
		CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForcedFrameRate = -1;	
	}

	public void OnClick_BtnFps15()
	{
		CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForcedFrameRate = 15;
	}

	public void OnClick_BtnFps20()
	{
		CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForcedFrameRate = 20;
	}

	public void OnClick_BtnFps25()
	{
		CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForcedFrameRate = 25;
	}

	public void OnClick_BtnFps30()
	{
		CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.ForcedFrameRate = 30;
	}
}
