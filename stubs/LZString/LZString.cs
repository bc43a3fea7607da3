// Stand-in for the LZString library (LZ-based string compression, base64 form), written from the algorithm's description.
using System;
using System.Collections.Generic;
using System.Text;

public static class LZString
{
	const string KeyBase64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";

	public static string compressToBase64(string input)
	{
		if (input == null) return "";
		string res = Compress(input, 6, v => KeyBase64[v]);
		switch (res.Length % 4)
		{
			case 1: return res + "===";
			case 2: return res + "==";
			case 3: return res + "=";
			default: return res;
		}
	}

	public static string decompressFromBase64(string input)
	{
		if (input == null) return "";
		if (input.Length == 0) return null;
		return Decompress(input.Length, 32, i => i < input.Length ? Math.Max(0, KeyBase64.IndexOf(input[i])) : 0);
	}

	// Writes codes of a growing bit width, least significant bit first, packed into characters of bitsPerChar bits.
	sealed class BitWriter
	{
		readonly int m_bitsPerChar;
		readonly Func<int, char> m_toChar;
		readonly StringBuilder m_out = new StringBuilder();
		int m_val, m_pos;

		public BitWriter(int bitsPerChar, Func<int, char> toChar) { m_bitsPerChar = bitsPerChar; m_toChar = toChar; }

		public void Write(int value, int bits)
		{
			for (int i = 0; i < bits; i++)
			{
				m_val = (m_val << 1) | (value & 1);
				if (m_pos == m_bitsPerChar - 1) { m_pos = 0; m_out.Append(m_toChar(m_val)); m_val = 0; }
				else m_pos++;
				value >>= 1;
			}
		}

		public string Finish()
		{
			while (true)
			{
				m_val <<= 1;
				if (m_pos == m_bitsPerChar - 1) { m_out.Append(m_toChar(m_val)); break; }
				m_pos++;
			}
			return m_out.ToString();
		}
	}

	static string Compress(string input, int bitsPerChar, Func<int, char> toChar)
	{
		var dict = new Dictionary<string, int>();
		var toCreate = new HashSet<string>();
		var bw = new BitWriter(bitsPerChar, toChar);
		string w = "";
		int enlargeIn = 2, dictSize = 3, numBits = 2;

		Action<string> emit = s =>
		{
			if (toCreate.Contains(s))
			{
				int code = s[0];
				if (code < 256) { bw.Write(0, numBits); bw.Write(code, 8); }
				else { bw.Write(1, numBits); bw.Write(code, 16); }
				if (--enlargeIn == 0) { enlargeIn = 1 << numBits; numBits++; }
				toCreate.Remove(s);
			}
			else bw.Write(dict[s], numBits);
			if (--enlargeIn == 0) { enlargeIn = 1 << numBits; numBits++; }
		};

		foreach (char ch in input)
		{
			string c = ch.ToString();
			if (!dict.ContainsKey(c)) { dict[c] = dictSize++; toCreate.Add(c); }
			string wc = w + c;
			if (dict.ContainsKey(wc)) { w = wc; continue; }
			emit(w);
			dict[wc] = dictSize++;
			w = c;
		}
		if (w.Length > 0) emit(w);
		bw.Write(2, numBits);
		return bw.Finish();
	}

	static string Decompress(int length, int resetValue, Func<int, int> nextValue)
	{
		var dict = new List<string> { "", "", "" };
		int enlargeIn = 4, numBits = 3;
		int val = nextValue(0), position = resetValue, index = 1;

		Func<int, int> read = n =>
		{
			int bits = 0;
			for (int power = 1; power != 1 << n; power <<= 1)
			{
				int b = val & position;
				position >>= 1;
				if (position == 0) { position = resetValue; val = nextValue(index++); }
				if (b > 0) bits |= power;
			}
			return bits;
		};

		string c;
		switch (read(2))
		{
			case 0: c = ((char)read(8)).ToString(); break;
			case 1: c = ((char)read(16)).ToString(); break;
			default: return "";
		}
		dict.Add(c);
		string w = c;
		var result = new StringBuilder(c);
		while (true)
		{
			if (index > length) return "";
			int cc = read(numBits);
			if (cc == 0 || cc == 1)
			{
				dict.Add(((char)read(cc == 0 ? 8 : 16)).ToString());
				cc = dict.Count - 1;
				enlargeIn--;
			}
			else if (cc == 2) return result.ToString();
			if (enlargeIn == 0) { enlargeIn = 1 << numBits; numBits++; }

			string entry;
			if (cc < dict.Count) entry = dict[cc];
			else if (cc == dict.Count) entry = w + w[0];
			else return null;
			result.Append(entry);
			dict.Add(w + entry[0]);
			enlargeIn--;
			w = entry;
			if (enlargeIn == 0) { enlargeIn = 1 << numBits; numBits++; }
		}
	}
}
