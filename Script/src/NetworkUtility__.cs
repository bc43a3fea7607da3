using System.Net.NetworkInformation;

using System.Runtime.InteropServices;
using System.Text;
using System.Net.Sockets;


#if UNITY_IOS

public static class NetworkUtility__
{
	[DllImport("__Internal")] private static extern int _ResolveIPv4Address(string ipv4, StringBuilder buffer, int bufferSize); 

	public static string ResolveIPv4Address(string ipv4)
	{
		return ipv4;
	}
}

#endif
