/*
 * Bit helpers for int flag words: SetFlag sets or clears the given bits through ref, and ToString
 * renders all 32 bits with bit 0 rightmost, e.g. 5 gives 29 zeros then 101.
 */
namespace Dalsanex.Net.Constants
{
    public static class FlagExtensions
    {
        public static void SetFlag(ref int flags, int otherFlags, bool value)
        {
            if (value)
                flags |= otherFlags;
            else
                flags &= ~otherFlags;
        }

        public static string ToString(int flags)
        {
            char[] chars = new char[32];

            var idx = 31;
            for (var i = 0; i < 32; i++)
            {
                if (((1 << i) & flags) != 0)
                {
                    chars[idx] = '1';
                }
                else
                {
                    chars[idx] = '0';
                }
                idx--;
            }
            return new string(chars);

        }
    }



}
