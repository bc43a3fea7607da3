namespace Dalsanex.Net.Client
{
	/// <summary>
	/// Statistics class
	/// </summary>
	public sealed class NetStatistics
	{
		/// <summary>
		/// Bytes received
		/// </summary>
		public int ReceivedBytes
		{
			get;
			set;
		}
		
		/// <summary>
		/// Messages received
		/// </summary>
		public int ReceivedMessages
		{
			get;
			set;
		}

		/// <summary>
		/// Packets received
		/// </summary>
		public int ReceivedPackets
		{
			get;
			set;
		}

		/// <summary>
		/// Bytes sent
		/// </summary>
		public int SentBytes
		{
			get;
			set;
		}

		/// <summary>
		/// Messages sent
		/// </summary>
		public int SentMessages
		{
			get;
			set;
		}

		/// <summary>
		/// Packets sent
		/// </summary>
		public int SentPackets
		{
			get;
			set;
		}

		/// <summary>
		/// Print a human readable statisics string
		/// </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder();
			sb.AppendLine("Sent " + this.SentBytes + " bytes in " + this.SentMessages + " messages in " + this.SentPackets + " packets");
			sb.AppendLine("Received " + this.ReceivedBytes + " bytes in " + this.ReceivedMessages + " messages in " + this.ReceivedPackets + " packets");
			return sb.ToString();
		}
	}
}
