/*
 * Converts a string to its UTF-8 bytes.
 */
namespace Dalsanex.Net.Encoding
{
	public static class SystemEncoding
	{
		public static byte[] ToBytes(string ar)
		{
			return System.Text.Encoding.UTF8.GetBytes(ar);
		}
	}
}
