// Stand-in for the game's server: the web API over HTTP on 127.0.0.1 (form posts in, {"rcode","data"} out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using fastJSON;

namespace GameServer
{
	/// <summary>One posted request: its form fields, the caller's account and the reply's cookie.</summary>
	public class WebRequest
	{
		public string Path;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public Account Account;
		public string RemoteIp;
		public string SetSessionId;

		public string Str(string key, string def = "")
		{
			string v;
			return Form.TryGetValue(key, out v) ? v : def;
		}

		public int Int(string key, int def = 0)
		{
			int v;
			return int.TryParse(Str(key), out v) ? v : def;
		}

		public bool Bool(string key)
		{
			return Str(key).Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>A field that holds JSON text (arrays and objects the client posts as text).</summary>
		public JsonData Json(string key)
		{
			string v = Str(key);
			return string.IsNullOrEmpty(v) ? JsonData.Empty : JSON.Parse(v);
		}

		/// <summary>The caller's account with a character, as most paths need.</summary>
		public Account Acc
		{
			get
			{
				if (Account == null)
					throw new ApiError(ApiError.NoSession, "not signed in");
				return Account;
			}
		}
	}

	/// <summary>
	/// Routes each path to a handler that returns the reply's data (or throws ApiError). The
	/// caller is found by usn + auth_token, else by the connect.sid cookie. Handlers run one at a
	/// time, so the accounts need no locks.
	/// </summary>
	public partial class WebApiServer
	{
		/// <summary>The cookie the game's WebServer reads from SET-COOKIE and sends back.</summary>
		public const string SessionCookie = "connect.sid";
		private readonly ServerSettings m_Settings;
		private readonly Dictionary<string, Func<WebRequest, object>> m_Routes = new Dictionary<string, Func<WebRequest, object>>();
		private readonly object m_Lock = new object();
		private HttpListener m_Listener;
		private Thread m_Thread;
		private int m_NextUsn = 100001;

		static readonly string[] s_Bundles = { "models", "textures", "bg_products", "character_npc", "recommend_banner" };
		public readonly GameTables Tables;
		public readonly List<Account> Accounts = new List<Account>();
		/// <summary>While set, a server block (maintenance): every request but the system ones answers rcode 900 with this message.</summary>
		public string Block;
		public const int ServerBlock = 900;
		/// <summary>The real-time service's port, handed out as lobby_port.</summary>
		public int RealtimePort;
		/// <summary>Whether the player is logged in to the real-time service (its game sets it).</summary>
		public Func<string, bool> IsOnline = usn => false;
		public Action<string> Log = Console.WriteLine;

		public WebApiServer(ServerSettings settings, GameTables tables)
		{
			m_Settings = settings;
			Tables = tables;
			RealtimePort = settings.RealtimePort;
			RegisterSystem();
			RegisterAccount();
			RegisterItems();
			RegisterShop();
			RegisterSocial();
		}

		public int Port { get; private set; }
		/// <summary>Held while any handler (web or real-time) reads or changes the accounts.</summary>
		public object StateLock { get { return m_Lock; } }
		public string BaseUrl { get { return "http://" + m_Settings.Host + ":" + Port; } }
		public IEnumerable<string> Paths { get { return m_Routes.Keys.OrderBy(p => p, StringComparer.Ordinal); } }

		public void Route(string path, Func<WebRequest, object> handler)
		{
			m_Routes[path] = handler;
		}

		/// <summary>Port 0 picks a free one (see Port).</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				var probe = new System.Net.Sockets.TcpListener(IPAddress.Parse(m_Settings.Host), 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add("http://" + m_Settings.Host + ":" + port + "/");
			m_Listener.Start();
			m_Thread = new Thread(Loop) { IsBackground = true, Name = "GameServer web API" };
			m_Thread.Start();
		}

		public void Stop()
		{
			if (m_Listener != null)
				m_Listener.Close();
		}

		private void Loop()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_Listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		private void Serve(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			string body;
			string contentType = "application/json; charset=utf-8";
			try
			{
				if (path == "/gameData/" + Tables.Number)
				{
					body = Tables.Payload;
					contentType = "text/plain; charset=utf-8";
				}
				else if (path == "/bundles/BundleControlFile.txt")	// the bundles the client takes at start (models, and those it names): the engine stand-in's blank assets
					body = "{\"build\":" + Tables.Number + ",\"resetControl\":false,\"cleanCache\":false,\"bundleContents\":["
						+ string.Join(",", Array.ConvertAll(s_Bundles, b => "{\"bundleName\":\"" + b + "\",\"version\":1,\"loadType\":\"Start\"}")) + "]}";
				else if (path.StartsWith("/bundles/") && Array.IndexOf(s_Bundles, path.Substring(9)) >= 0)
					body = path.Substring(9);
				else if (m_Routes.ContainsKey(path))
					body = Answer(ctx, path);
				else
				{
					ctx.Response.StatusCode = 404;
					body = "{\"rcode\":404,\"message\":\"no such path\"}";
				}
			}
			catch (Exception e)
			{
				Log("[WebApi] " + path + ": " + e);
				ctx.Response.StatusCode = 500;
				body = "{\"rcode\":1,\"message\":\"server error\"}";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.ContentType = contentType;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		private string Answer(HttpListenerContext ctx, string path)
		{
			var req = new WebRequest { Path = path, RemoteIp = ctx.Request.RemoteEndPoint.Address.ToString() };
			if (ctx.Request.HasEntityBody)
				using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					foreach (string pair in reader.ReadToEnd().Split('&'))
					{
						int eq = pair.IndexOf('=');
						if (eq > 0)
							req.Form[Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
					}
			Cookie sid = ctx.Request.Cookies[SessionCookie];
			var reply = new JsonData();
			lock (m_Lock)
			{
				req.Account = Accounts.FirstOrDefault(a => a.Usn == req.Str("usn") && a.AuthToken == req.Str("auth_token") && a.AuthToken != null)
					?? (sid == null ? null : Accounts.FirstOrDefault(a => a.SessionId == sid.Value));
				try
				{
					if (Block != null && !path.StartsWith("/system/"))
						throw new ApiError(ServerBlock, Block);
					reply["rcode"] = 0;
					reply["data"] = m_Routes[path](req) ?? new JsonData();
				}
				catch (ApiError e)
				{
					reply = new JsonData();
					reply["rcode"] = e.Code;
					reply["message"] = e.Message;
				}
				catch (Exception e)
				{
					Log("[WebApi] " + path + ": " + e);
					reply = new JsonData();
					reply["rcode"] = ApiError.InvalidRequest;
					reply["message"] = "malformed request";
				}
			}
			if (req.SetSessionId != null)
				ctx.Response.Headers.Add("Set-Cookie", SessionCookie + "=" + req.SetSessionId + "; Path=/; HttpOnly");
			Log(string.Format("[WebApi] {0} {1} -> {2}", path, req.Account == null ? "-" : req.Account.Usn, reply.GetInt("rcode")));
			return reply.ToString();
		}

		public Account NewAccount(string platform, string platformId)
		{
			var acc = new Account { Tables = Tables, Usn = (m_NextUsn++).ToString(), Platform = platform, PlatformId = platformId };
			Accounts.Add(acc);
			return acc;
		}

		public Account FindByUsn(string usn)
		{
			return Accounts.FirstOrDefault(a => a.Usn == usn);
		}

		public bool CheckToken(string usn, string token)
		{
			lock (m_Lock)
				return FindByUsn(usn)?.AuthToken is string t && t == token;
		}

		public static string NewToken()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}
	}
}
