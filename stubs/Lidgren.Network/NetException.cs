// Stand-in for Lidgren.Network's NetException, written from the library's calls.
using System;

namespace Lidgren.Network
{
	public class NetException : Exception
	{
		public NetException(string message) : base(message)
		{
		}
	}
}
