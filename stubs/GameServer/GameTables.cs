// Stand-in for the game's server: the game data tables it reads and sends (LZString base64 of the tables' JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using fastJSON;

namespace GameServer
{
	public class GameTables
	{
		private readonly Dictionary<string, List<JsonData>> m_Tables = new Dictionary<string, List<JsonData>>();

		public int Number { get; private set; }
		public string Crc { get; private set; }
		/// <summary>What the client downloads: {"version":Number,"data":{table:[rows]}} in LZString base64.</summary>
		public string Payload { get; private set; }

		/// <summary>One table a file (name.json holds the rows of "name").</summary>
		public GameTables(string dir, int number)
		{
			Number = number;
			var data = new StringBuilder();
			foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				string text = File.ReadAllText(file).Trim();
				JsonData rows = JSON.Parse(text);
				m_Tables[name] = rows.ListData == null ? new List<JsonData>() : rows.ListData.OfType<JsonData>().ToList();
				data.Append(data.Length == 0 ? "" : ",").Append('"').Append(name).Append("\":").Append(text);
			}
			string json = "{\"version\":" + number + ",\"data\":{" + data + "}}";
			Crc = Crc32(Encoding.UTF8.GetBytes(json)).ToString("x8");
			Payload = LZString.compressToBase64(json);
		}

		public List<JsonData> Rows(string table)
		{
			List<JsonData> rows;
			return m_Tables.TryGetValue(table, out rows) ? rows : new List<JsonData>();
		}

		public JsonData Row(string table, string id)
		{
			return Rows(table).FirstOrDefault(r => r.GetString("Id") == id);
		}

		/// <summary>The row of a level table (Level, MinExp, Exp) that holds exp.</summary>
		public int LevelOf(string table, int exp)
		{
			int level = 1;
			foreach (JsonData row in Rows(table))
				if (exp >= row.GetInt("MinExp"))
					level = Math.Max(level, row.GetInt("Level"));
			return level;
		}

		private static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return ~crc;
		}
	}
}
