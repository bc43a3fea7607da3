// Stand-in for the Tapjoy analytics wrapper AnalyticsTJ: events are kept in a list, ads show nothing.
using System.Collections.Generic;

public static class AnalyticsTJ
{
	public struct Event
	{
		public string category, name, parameter1;
		public long value;
	}

	// The events tracked so far (newest last).
	public static readonly List<Event> Events = new List<Event>();
	public static bool IsInitialized { get; private set; }
	public static bool IsShowingAd { get; private set; }

	public static void Init() { IsInitialized = true; }

	public static void TrackEvent(string category, string name, string parameter1, long value = 0)
	{
		Events.Add(new Event { category = category, name = name, parameter1 = parameter1, value = value });
	}

	public static void ShowAd(bool show) { IsShowingAd = show; }
}
