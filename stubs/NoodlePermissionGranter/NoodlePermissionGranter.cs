// Stand-in for the NoodlePermissionGranter plugin (Android runtime permissions): every request is granted.
using System;

public static class NoodlePermissionGranter
{
	public static void GrantAll(Action<bool> onResult)
	{
		if (onResult != null) onResult(true);
	}
}
