// Stand-in for CodeStage's Advanced FPS Counter (AFPSCounter: frame rate, memory and device readings), written from the scripts' calls.
using System;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
	public class FPSCounterData
	{
		public int lastValue;
		public int lastAverageValue;
		public int lastMinimumValue = -1;
		public int lastMaximumValue;
	}

	public class MemoryCounterData
	{
		public bool PreciseValues;
		public long lastTotalValue;
		public long lastAllocatedValue;
		public long lastMonoValue;
	}

	public class DeviceInfoCounterData
	{
		public string lastValue = "";
	}

	/// <summary>
	/// Unlike the real Advanced FPS Counter, this stub draws no on-screen readout; Update only
	/// refreshes the public fields each frame.
	/// </summary>
	public class AFPSCounter : MonoBehaviour
	{
		public static AFPSCounter Instance { get; private set; }

		public FPSCounterData fpsCounter = new FPSCounterData();
		public MemoryCounterData memoryCounter = new MemoryCounterData();
		public DeviceInfoCounterData deviceInfoCounter = new DeviceInfoCounterData();

		public bool ForceFrameRate;
		public int ForcedFrameRate = -1;

		long m_frames;
		double m_sum;

		void Awake()
		{
			if (Instance == null) Instance = this;
			deviceInfoCounter.lastValue = "OS: " + Environment.OSVersion + "\nCPU: " + Environment.ProcessorCount + " cores";
		}

		void OnDestroy()
		{
			if (Instance == this) Instance = null;
		}

		void Update()
		{
			if (ForceFrameRate) Application.targetFrameRate = ForcedFrameRate;
			float dt = Time.unscaledDeltaTime;
			int fps = dt > 0f ? Mathf.RoundToInt(1f / dt) : 0;
			m_frames++;
			m_sum += fps;
			fpsCounter.lastValue = fps;
			fpsCounter.lastAverageValue = (int)(m_sum / m_frames);
			fpsCounter.lastMinimumValue = fpsCounter.lastMinimumValue < 0 ? fps : Mathf.Min(fpsCounter.lastMinimumValue, fps);
			fpsCounter.lastMaximumValue = Mathf.Max(fpsCounter.lastMaximumValue, fps);

			long mono = GC.GetTotalMemory(false);
			long total = Environment.WorkingSet;
			memoryCounter.lastMonoValue = mono;
			memoryCounter.lastAllocatedValue = mono;
			memoryCounter.lastTotalValue = total;
		}
	}
}
