// Stand-in for the Branch SDK's Branch (deep-link sessions): a session opens with no referring link unless one is set.
using System.Collections.Generic;

public static class Branch
{
	public delegate void BranchCallbackWithBranchUniversalObject(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error);
	public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);

	// The link the app was first opened from (none by default; the host or a test may set one).
	public static BranchUniversalObject firstReferringUniversalObject;
	public static BranchLinkProperties firstReferringLinkProperties;

	public static void initSession(BranchCallbackWithBranchUniversalObject callback)
	{
		if (callback != null) callback(firstReferringUniversalObject, firstReferringLinkProperties, null);
	}

	public static BranchUniversalObject getFirstReferringBranchUniversalObject() { return firstReferringUniversalObject; }

	public static BranchLinkProperties getFirstReferringBranchLinkProperties() { return firstReferringLinkProperties; }

	// No share sheet here: the share is reported done, with no channel chosen.
	public static void shareLink(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string message, BranchCallbackWithParams callback)
	{
		if (callback != null) callback(new Dictionary<string, object>(), null);
	}
}
