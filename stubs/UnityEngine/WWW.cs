// Stand-in for Unity's WWW, WWWForm, Caching and AssetBundle (UnityEngine): real HTTP through System.Net.Http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Threading;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<string[]> m_Files = new List<string[]>();
		readonly List<byte[]> m_FileData = new List<byte[]>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty))); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		const string Boundary = "----UnityStandInFormBoundary";
		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", m_Files.Count > 0 ? "multipart/form-data; boundary=\"" + Boundary + "\"" : "application/x-www-form-urlencoded" } };
			}
		}
		public byte[] data
		{
			get
			{
				if (m_Files.Count == 0)
				{
					var sb = new StringBuilder();
					foreach (var f in m_Fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				var ms = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in m_Fields)
				{
					Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n");
					ms.Write(f.Value, 0, f.Value.Length); Write("\r\n");
				}
				for (int i = 0; i < m_Files.Count; i++)
				{
					Write("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Files[i][0] + "\"; filename=\"" + m_Files[i][1] + "\"\r\nContent-Type: " + m_Files[i][2] + "\r\n\r\n");
					ms.Write(m_FileData[i], 0, m_FileData[i].Length); Write("\r\n");
				}
				Write("--" + Boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	// A request that runs in the background; a coroutine yields it until isDone.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, -1) { }
		WWW(string url, byte[] postData, Dictionary<string, string> headers, int cacheVersion)
		{
			this.url = url;
			m_CacheVersion = cacheVersion;	// before the fetch starts, which reads it as it ends
			Interlocked.Increment(ref s_InFlight);
			Task.Run(() => Fetch(url, postData, headers));
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the fetch ends, whereas Unity reports fractional
		/// download progress in between.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); } }
		/// <summary>
		/// This always returns a new blank 2x2 texture, whatever was downloaded, whereas Unity
		/// decodes the downloaded image into the texture.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AssetBundle assetBundle { get { return m_Done && m_Error == null ? m_Bundle ?? (m_Bundle = new AssetBundle()) : null; } }
		public override bool keepWaiting { get { return !m_Done; } }
		/// <summary>
		/// Does nothing here, so a running fetch still completes, whereas Unity's Dispose aborts an
		/// unfinished download.
		/// </summary>
		public void Dispose() { }

		/// <summary>
		/// This always fetches the URL and records the version only when the fetch succeeds,
		/// whereas Unity loads a cached version instead of downloading it again.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, null, version); }
		readonly int m_CacheVersion;	// a download kept in the cache under this version once it succeeds (-1: not kept)

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://") || (!url.Contains("://") && File.Exists(url)))
				{
					string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
					if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
					else m_Error = "Couldn't open file " + path;
					return;
				}
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				if (postData != null && req.Content.Headers.ContentType == null)
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using (HttpResponseMessage res = await s_Client.SendAsync(req).ConfigureAwait(false))
				{
					m_Bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					hs["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (var h in res.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in res.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_Headers = hs;
					if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception ex)
			{
				m_Error = ex.InnerException?.Message ?? ex.Message;
			}
			finally
			{
				if (m_Error == null && m_CacheVersion >= 0) Caching.MarkAsUsed(url, m_CacheVersion);
				m_Done = true; Interlocked.Decrement(ref s_InFlight);
			}
		}
		internal static int s_InFlight;	// requests under way (unpaced frames wait for them, see UnityHost)
	}

	// The bundle versions downloaded, kept in the data folder across starts.
	public static class Caching
	{
		static string File { get { return Path.Combine(UnityHost.DataFolder, "Caching.txt"); } }
		public static bool ready { get { return true; } }
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static bool CleanCache() { lock (typeof(Caching)) System.IO.File.Delete(File); return true; }
		public static bool IsVersionCached(string url, int version) { lock (typeof(Caching)) return System.IO.File.Exists(File) && Array.IndexOf(System.IO.File.ReadAllLines(File), url + "#" + version) >= 0; }
		public static bool MarkAsUsed(string url, int version)
		{
			lock (typeof(Caching))
			{
				if (IsVersionCached(url, version)) return true;
				Directory.CreateDirectory(UnityHost.DataFolder);
				System.IO.File.AppendAllLines(File, new[] { url + "#" + version });
			}
			return true;
		}
	}

	// A downloaded bundle. Its assets are engine assets the project does not ship: with blank prefabs on,
	// a text the project ships as a resource is that text; a GameObject asset is the blank placeholder of
	// that name, carrying the renderer, animation and character controller a model holds; sounds and
	// textures are blank; other assets are absent.
	public class AssetBundle : Object
	{
		/// <summary>
		/// Empty here, whereas Unity lists the bundle's asset names.
		/// </summary>
		public string[] GetAllAssetNames() { return new string[0]; }
		/// <summary>
		/// Ignores the name and answers with the blank-prefabs setting alone, whereas Unity checks
		/// whether the bundle holds that asset.
		/// </summary>
		public bool Contains(string name) { return UnityHost.BlankPrefabs; }
		public Object LoadAsset(string name, Type type)
		{
			if (!UnityHost.BlankPrefabs) return null;
			if (type.IsAssignableFrom(typeof(TextAsset)) && Resources.ShippedText(name) is TextAsset text) return text;	// the data the client ships too
			if (!type.IsAssignableFrom(typeof(GameObject))) return Resources.BlankAsset(name, type);
			var go = (GameObject)Resources.Load(name, typeof(GameObject));
			if (go != null && go.FindComponent(typeof(Animation)) == null)
				foreach (Type part in new[] { typeof(SkinnedMeshRenderer), typeof(Animation), typeof(CharacterController) })
					if (go.GetComponent(part) is Animation animation && animation.clip == null) animation.clip = new AnimationClip { name = "take" };	// a model's default clip
			return go;
		}
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		/// <summary>
		/// Loads at once and finishes the request before returning, whereas Unity's request
		/// completes over later frames.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { var r = new AssetBundleRequest { asset = LoadAsset(name, type) }; r.Finish(); return r; }
		/// <summary>
		/// Does nothing, whereas Unity releases the bundle and, when asked, the objects loaded from
		/// it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
