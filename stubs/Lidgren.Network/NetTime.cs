// Stand-in for Lidgren.Network's NetTime, written from the library's calls.
using System.Diagnostics;

namespace Lidgren.Network
{
	public static class NetTime
	{
		private static readonly Stopwatch s_Clock = Stopwatch.StartNew();

		/// <summary>Seconds since the process started using the network.</summary>
		public static double Now
		{
			get { return s_Clock.Elapsed.TotalSeconds; }
		}
	}
}
