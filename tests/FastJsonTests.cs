/*
 * Checks the JSON library the client uses. The first test parses one text into JsonData, reads it
 * back as typed values, writes it three ways, converts it to objects, fills existing objects and
 * static fields, and builds objects and arrays by hand. The second test covers missing keys,
 * wrongly typed values and text that is not JSON.
 */
using System;
using System.Collections.Generic;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using fastJSON;
using Xunit;

namespace Tests
{
	public class FastJsonTests
	{
		public class Item { public string id; public ItemQualitys Quality { get; set; } public List<int> stats; public Dictionary<string, float> mods; }
		public class Bag { public int count; public long created; public Item[] items; public Item main; public string note = "kept"; }
		public class Tables { public static List<string> Names; }

		/// <summary>
		/// The two items give their quality in different forms: a name under a lowercase key, and a
		/// number under the property's own spelling. Both reach the Quality property, so keys match
		/// without regard to case and enums read from either form.
		/// </summary>
		const string Text = "{\"count\":3,\"created\":1481681178935,\"f\":1.5,\"s\":\"한글\",\"b\":true,\"n\":null,"
			+ "\"items\":[{\"id\":\"a\",\"quality\":\"Rare\",\"stats\":[1,2],\"mods\":{\"atk\":0.5}}],\"main\":{\"id\":\"m\",\"Quality\":2}}";

		[Fact]
		public void ParseSerializeAndToObject()
		{
			JsonData j = JSON.Parse(Text);
			Assert.Equal(3, (int)j["count"]);
			Assert.Equal(1481681178935L, (long)j["created"]);
			Assert.Equal(1.5f, j.GetFloat("f"));
			Assert.Equal("한글", j.GetString("s"));
			Assert.True(j.GetBool("b"));
			Assert.Null(j["n"]);
			Assert.Equal("a", ((JsonData)j.GetArray("items")[0]).GetString("id"));

			// ToString escapes non-ASCII; the text reads back the same.
			Assert.Contains("\\ud55c", j.ToString());
			Assert.Contains("한글", j.ToDecodeString());
			Assert.Equal(j.ToDecodeString(), JSON.Parse(j.ToString()).ToDecodeString());
			Assert.Contains("\n", j.ToNiceString());

			Bag bag = j.ToObject<Bag>();
			Assert.Equal(1481681178935L, bag.created);
			Assert.Equal(ItemQualitys.Rare, bag.items[0].Quality);
			Assert.Equal(new List<int> { 1, 2 }, bag.items[0].stats);
			Assert.Equal(0.5f, bag.items[0].mods["atk"]);
			Assert.Equal((ItemQualitys)2, bag.main.Quality);

			var existing = new Bag { note = "mine" };
			// FillObject sets only the keys the text contains, so the note set to "mine" stays.
			JSON.Parse("{\"count\":9}").FillObject(existing);
			Assert.Equal(9, existing.count);
			Assert.Equal("mine", existing.note);

			// With no instance, FillObject<T> writes static members, so "names" reaches
			// Tables.Names.
			JSON.Parse("{\"names\":[\"x\",\"y\"]}").FillObject<Tables>();
			Assert.Equal(new List<string> { "x", "y" }, Tables.Names);

			var built = new JsonData();
			built.Add("pos", new[] { 1f, 2.5f });
			built["friends"] = JsonData.Empty;
			built.Add("q", ItemQualitys.Rare);
			Assert.Equal("{\"pos\":[1,2.5],\"friends\":[],\"q\":\"Rare\"}", built.ToString());
			// Keyless Add calls make a JsonData an array; the same call on an object throws.
			var list = new JsonData();
			list.Add(1);
			list.Add("two");
			Assert.Equal("[1,\"two\"]", list.ToString());
			Assert.Equal(2, list.ListData.Count);
		}

		// What callers rely on when data is missing or of the wrong kind.
		[Fact]
		public void MissingAndBadValues()
		{
			JsonData j = JSON.Parse("{\"s\":\"abc\",\"i\":5}");
			Assert.Equal(0, j.GetInt("none"));
			Assert.Null(j.GetString("none"));
			Assert.Null(j.GetObject("none"));
			Assert.False(j.GetBool("none"));
			// TryValue returns its fallback both for a missing key and for a value that will not
			// convert, yet it turns the number 5 into "5".
			Assert.Equal(7, j.TryValue("none", 7));
			Assert.Equal(7, j.TryValue("s", 7));
			Assert.Equal("5", j.TryValue<string>("i", null));
			Assert.Throws<FormatException>(() => j.GetInt("s"));
			Assert.Throws<InvalidCastException>(() => j.GetJson("s"));

			int v;
			Assert.False(JsonUtil.TryGetInt(j, "s", out v));
			Assert.False(JsonUtil.TryGetInt(null, "i", out v));
			Assert.True(JsonUtil.TryGetInt(j, "i", out v) && v == 5);

			Assert.ThrowsAny<System.Text.Json.JsonException>(() => JSON.Parse("plain text reason"));
			// Valid JSON that is neither an object nor an array, such as a bare number, is refused
			// with a FormatException.
			Assert.Throws<FormatException>(() => JSON.Parse("123"));
			Assert.Throws<InvalidOperationException>(() => j.Add(1));
		}
	}
}
