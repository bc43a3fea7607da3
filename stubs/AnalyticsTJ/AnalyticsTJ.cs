// Stand-in for the Tapjoy analytics wrapper AnalyticsTJ: no analytics service, no ads; calls have no effect.
public static class AnalyticsTJ
{
	public static void Init() { }

	public static void TrackEvent(string category, string name, string parameter1, long value = 0) { }

	public static void ShowAd(bool show) { }
}
