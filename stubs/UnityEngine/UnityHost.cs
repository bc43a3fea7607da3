// Stand-in for the Unity engine's player loop (UnityEngine): the host entry a start program or test drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// The stand-in's host entry. A start program names <see cref="ResourcesFolder"/>, sets
	/// <see cref="SceneLoader"/> (called with a scene name to build that scene's objects), makes the
	/// first scene's objects and calls <see cref="RunFrame"/> / <see cref="Run(int)"/>.
	/// </summary>
	public static class UnityHost
	{
		/// <summary>Folder Resources.Load reads from (path without extension under it).</summary>
		public static string ResourcesFolder = "Resources";
		/// <summary>Folder for persistentDataPath, temporaryCachePath and the PlayerPrefs file.</summary>
		public static string DataFolder = Path.Combine(Path.GetTempPath(), "unity-standin");
		/// <summary>PlayerPrefs file; null means DataFolder/PlayerPrefs.json.</summary>
		public static string PlayerPrefsPath;
		/// <summary>Builds the objects of the named scene (SceneManager.LoadScene asks it).</summary>
		public static Action<string> SceneLoader;
		/// <summary>Seconds a frame lasts; 0 uses the real clock.</summary>
		public static float FrameDeltaTime;
		/// <summary>Run() sleeps to keep Application.targetFrameRate (60 when unset).</summary>
		public static bool Paced = true;
		/// <summary>Resources.Load of a prefab that is not shipped gives a blank placeholder instead of null.</summary>
		public static bool BlankPrefabs;
		/// <summary>Set by Application.Quit; Run stops.</summary>
		public static bool QuitRequested { get; internal set; }

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> s_PendingScenes = new List<KeyValuePair<string, LoadSceneMode>>();
		static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_LastFrame;

		class Invocation { public MonoBehaviour target; public string method; public float time; public float repeat; }
		enum Phase { Fixed, Update, EndOfFrame }

		// ---- frame loop ----
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) PacedFrame();
		}
		/// <summary>Runs frames until done() is true or maxFrames pass; returns done().</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !QuitRequested && !done(); i++) PacedFrame();
			return done();
		}
		static void PacedFrame()
		{
			double start = s_Clock.Elapsed.TotalSeconds;
			RunFrame();
			// Unpaced frames of a set length do not run ahead of the real clock while a request is under way (its timeout counts frame time).
			while (!Paced && WWW.s_InFlight > 0 && s_Clock.Elapsed.TotalSeconds - start < FrameDeltaTime) System.Threading.Thread.Sleep(1);
			if (!Paced) return;
			double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			double left = frame - (s_Clock.Elapsed.TotalSeconds - start);
			if (left > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(left));
		}

		public static void RunFrame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			float dt = FrameDeltaTime > 0 ? FrameDeltaTime : (float)Math.Min(now - s_LastFrame, 0.333);
			s_LastFrame = now;
			Time.Advance(Time.frameCount == 0 ? 0f : dt);

			foreach (MonoBehaviour mb in Live()) CallIfStarted(mb, "FixedUpdate");
			ResumeCoroutines(Phase.Fixed);
			foreach (MonoBehaviour mb in Live())
				if (!mb.m_Started && IsLive(mb)) { mb.m_Started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in Live()) CallIfStarted(mb, "Update");
			RunInvokes();
			ResumeCoroutines(Phase.Update);
			foreach (MonoBehaviour mb in Live()) CallIfStarted(mb, "LateUpdate");
			LoadPendingScenes();
			ResumeCoroutines(Phase.EndOfFrame);
			RunPendingDestroys();
			Time.frameCount++;
		}

		/// <summary>Destroys every object and clears timers (between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
			s_PendingDestroy.Clear(); s_PendingScenes.Clear(); s_PendingOps.Clear();
			QuitRequested = false;
			SceneManager.s_Active = null;
			SceneManager.s_Loaded.Clear();
			Time.Reset();
		}

		static bool IsLive(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_GameObject.activeInHierarchy; }
		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (IsLive(mb)) yield return mb;
		}
		static void CallIfStarted(MonoBehaviour mb, string message)
		{
			if (mb.m_Started && IsLive(mb)) Call(mb, message);
		}

		/// <summary>Adds the script with its serialized object fields holding blank children, as a scene or prefab
		/// the project does not ship would hold them; an array or list field holds as many as the
		/// placeholder layouts give for the script (none given: empty, as Unity serializes it).</summary>
		public static Component AddBlank(GameObject go, Type script, bool awake = true)
		{
			go.m_Blank = true;
			Component c = go.AttachComponent(script);
			s_Wiring[script] = c;	// scripts nest (a scene's panel holds its own widgets); a field of a type already on the path refers to that one
			for (Type t = script; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
					object set = f.GetValue(c);	// a list the script starts empty holds what the asset serialized
					if ((set != null && !(et != null && set is IList held && held.Count == 0)) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(HideInInspector), true)) continue;	// a hidden field is the script's to set
					if (et != null)
					{
						int n = LayoutCount(script, t, f.Name);
						var values = LayoutValue(script, t, f.Name);	// a count, or the elements (values, or an object's field values)
						IList list = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
						for (int i = 0; i < n; i++)
						{
							var given = values?.ValueKind == System.Text.Json.JsonValueKind.Array ? values.Value[i] : (System.Text.Json.JsonElement?)null;
							object e = given?.ValueKind == System.Text.Json.JsonValueKind.Object || given == null ? BlankValue(go, f.Name + i, et, awake)
								: et.IsEnum ? Enum.Parse(et, given.Value.ToString()) : Convert.ChangeType(given.Value.ToString(), et);	// a value element as serialized
							if (given?.ValueKind == System.Text.Json.JsonValueKind.Object && e is Component ec)
								SetFields(ec, given.Value, c);	// an element's own serialized values
							if (given?.ValueKind == System.Text.Json.JsonValueKind.Object && given.Value.TryGetProperty("name", out var named) && e is Object eo)
								((eo as GameObject) ?? ((Component)eo).gameObject).name = named.GetString();	// its object's name
							if (ft.IsArray) list[i] = e; else list.Add(e);
						}
						f.SetValue(c, list);
					}
					else if (s_Wiring.ContainsKey(ft))
						f.SetValue(c, s_Wiring[ft]);	// a child's reference back to the script that holds it
					else
					{
						// The script the field's object carries (of a type derived from the field's), or what the objects its script's fields hold carry.
						var named = LayoutValue(script, t, f.Name);
						string carried = named?.ValueKind == System.Text.Json.JsonValueKind.String ? named.Value.GetString() : null;
						object v = BlankValue(go, f.Name, carried != null && ft != typeof(GameObject) ? FindType(carried) : ft, awake);
						if (carried != null && v != null)
							Hold((v as GameObject) ?? ((Component)v).gameObject, FindType(carried), awake);
						if (named?.ValueKind == System.Text.Json.JsonValueKind.Object && v is Object obj)
							Lay(obj, named.Value, c, awake);	// its own serialized values, widgets and children
						f.SetValue(c, v);
						Transform holder = (v as GameObject)?.transform ?? (v as Component)?.transform;	// a grid the script walks holds the layout's count of children
						for (int i = 0, n = holder == null ? 0 : LayoutCount(script, t, f.Name); i < n; i++)
							BlankChild(holder, f.Name + i);
						if (holder != null && named?.ValueKind == System.Text.Json.JsonValueKind.False)
							holder.gameObject.SetActive(false);	// the asset saves its object inactive
					}
				}
			s_Wiring.Remove(script);
			if (Layout(script.Name) is System.Text.Json.JsonElement own)
				LayWidgets(go, c, own, c, awake);	// a widget the script's own data names beside it, its handler the script's
			if (awake && go.activeInHierarchy) AwakeComponent(c);
			return c;
		}
		/// <summary>Marks an object a scene or prefab the project does not ship holds: lookups under it answer.</summary>
		public static GameObject MakeBlank(GameObject go) { go.m_Blank = true; return go; }
		// A blank child of the parent, registered when the parent is.
		internal static GameObject BlankChild(Transform parent, string name)
		{
			var child = new GameObject(name, parent.gameObject.m_Registered) { m_Blank = true };
			child.transform.AttachTo(parent);
			return child;
		}
		// A blank child holding the object a field of that type refers to, or a blank asset; other values stay unset.
		static object BlankValue(GameObject go, string name, Type type, bool awake)
		{
			bool isGo = type == typeof(GameObject);
			if (typeof(Object).IsAssignableFrom(type) && !isGo && !typeof(Component).IsAssignableFrom(type))
				return Resources.BlankAsset(name, type);	// a clip, texture, sound ...
			if (type == typeof(string))
				return "";	// as Unity serializes a text
			if (!isGo && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || s_Wiring.ContainsKey(type)))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			GameObject child = BlankChild(go.transform, name);
			child.m_Wired = true;
			return isGo ? (object)child : typeof(MonoBehaviour).IsAssignableFrom(type) ? AddBlank(child, type, awake) : awake ? child.AddComponent(type) : child.AttachComponent(type);
		}

		/// <summary>What the project writes down of a placeholder (Placeholders/NAME.json in the resources
		/// folder, NAME a script or prefab): the count of an array or list field, or its elements (values,
		/// or an object's field values and name); of an object field: the children its object holds (a count,
		/// or "children"), the script it holds (or its fields' objects carry), its layout (values, widgets, fields'
		/// objects, nested), or false: its object saved inactive; and "script" for a prefab whose name is not the
		/// script it carries.</summary>
		internal static string LayoutScript(string prefab) { return Layout(prefab)?.TryGetProperty("script", out var v) == true ? v.GetString() : null; }
		/// <summary>The children a layout lists ("children": [{"name", "tag", "script", field: value ..., "children"}]): objects a script finds by walking children.</summary>
		internal static void LayoutChildren(GameObject go, System.Text.Json.JsonElement? layout, Component owner, bool awake = false)
		{
			if (layout?.ValueKind != System.Text.Json.JsonValueKind.Object || !layout.Value.TryGetProperty("children", out var list)) return;
			if (list.GetArrayLength() == 0) go.m_Blank = false;	// none: it holds what its script adds (a grid it fills), no child looked up by name
			foreach (var c in list.EnumerateArray())
			{
				GameObject child = BlankChild(go.transform, c.GetProperty("name").GetString());
				if (c.TryGetProperty("tag", out var tag)) child.tag = tag.GetString();
				Lay(child, c, owner, awake);
			}
		}
		// An object's layout: the values of its script (the one the data names on it, or the field's component), of a widget
		// it holds besides, named by its type ("UIButton": {"onClick": ...}), and its children.
		static void Lay(Object held, System.Text.Json.JsonElement layout, Component owner, bool awake)
		{
			GameObject go = (held as GameObject) ?? ((Component)held).gameObject;
			Component comp = held as Component ?? (layout.TryGetProperty("script", out var name) ? Hold(go, FindType(name.GetString()), awake) : null);
			if (comp != null) SetFields(comp, layout, owner, awake);
			LayWidgets(go, comp, layout, owner, awake);
			LayoutChildren(go, layout, owner, awake);
		}
		// The widgets the layout names beside the object's script by their type.
		static void LayWidgets(GameObject go, Component comp, System.Text.Json.JsonElement layout, Component owner, bool awake)
		{
			foreach (var p in layout.EnumerateObject())
				if (p.Value.ValueKind == System.Text.Json.JsonValueKind.Object && comp?.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null && FindType(p.Name) is Type widget)
					SetFields(go.GetComponent(widget), p.Value, owner, awake);
		}
		// The script the data names on an object: it holds that one, and no other script of the project.
		static Component Hold(GameObject go, Type script, bool awake)
		{
			go.m_Script = script;
			return go.FindComponent(script) ?? AddBlank(go, script, awake);
		}
		// Serialized values the data gives: plain ones, a list's serialized elements (a widget's handler:
		// [{"mMethodName": ...}]) whose reference to a script is the owner, the script whose data names it,
		// and of a field's object the script it holds or its layout.
		static void SetFields(object target, System.Text.Json.JsonElement values, Component owner, bool awake = false)
		{
			foreach (var p in values.EnumerateObject())
			{
				FieldInfo f = p.Name == "name" || p.Name == "script" ? null : target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				Type ft = f?.FieldType;
				if (ft != null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && p.Value.ValueKind == System.Text.Json.JsonValueKind.Array)
					foreach (var e in p.Value.EnumerateArray())
					{
						object o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft.GetGenericArguments()[0]);
						foreach (FieldInfo r in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
							if (r.FieldType.IsInstanceOfType(owner)) r.SetValue(o, owner);
						SetFields(o, e, owner);
						((IList)f.GetValue(target)).Add(o);
					}
				else if (ft != null && (ft.IsPrimitive || ft.IsEnum || ft == typeof(string)))
					f.SetValue(target, ft.IsEnum ? Enum.Parse(ft, p.Value.ToString()) : Convert.ChangeType(p.Value.ToString(), ft));
				else if (f?.GetValue(target) is GameObject go && p.Value.ValueKind == System.Text.Json.JsonValueKind.String)
					Hold(go, FindType(p.Value.GetString()), awake);
				else if (f?.GetValue(target) is Object held && p.Value.ValueKind == System.Text.Json.JsonValueKind.Object)
					Lay(held, p.Value, owner, awake);
			}
		}
		/// <summary>A field's layout: a count, or a list of its elements' values (count: the list's).</summary>
		static System.Text.Json.JsonElement? LayoutValue(Type script, Type declaring, string field)
		{
			foreach (Type t in new[] { script, declaring })
				if (Layout(t.Name)?.TryGetProperty(field, out var v) == true) return v;
			return null;
		}
		static int LayoutCount(Type script, Type declaring, string field)
		{
			var v = LayoutValue(script, declaring, field);
			return v == null ? 0 : v.Value.ValueKind == System.Text.Json.JsonValueKind.Array ? v.Value.GetArrayLength() : v.Value.ValueKind == System.Text.Json.JsonValueKind.Number ? v.Value.GetInt32() : 0;
		}
		internal static System.Text.Json.JsonElement? Layout(string name)
		{
			string file = Path.Combine(ResourcesFolder, "Placeholders", name + ".json");
			if (!s_Layouts.TryGetValue(file, out var layout))
				s_Layouts[file] = layout = File.Exists(file) ? System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)).RootElement : default(System.Text.Json.JsonElement?);
			return layout;
		}
		static readonly Dictionary<string, System.Text.Json.JsonElement?> s_Layouts = new Dictionary<string, System.Text.Json.JsonElement?>();
		static readonly Dictionary<Type, Component> s_Wiring = new Dictionary<Type, Component>();

		// ---- registry ----
		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }
		internal static IEnumerable<GameObject> Objects()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
		}
		internal static IEnumerable<Object> AllOfType(Type type, bool includeInactive)
		{
			foreach (GameObject go in Objects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		internal static Type FindType(string name, bool ignoreCase = false)
		{
			StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try { t = a.GetTypes().FirstOrDefault(x => string.Equals(x.Name, name, cmp) && typeof(Component).IsAssignableFrom(x)); }
				catch (ReflectionTypeLoadException) { continue; }
				if (t != null) return t;
			}
			return null;
		}

		// ---- messages, found by name (private ones too) ----
		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			string key = type.FullName + "." + name + (withArg ? "/1" : "/0");
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 || (withArg && n == 1)) { found = m; if (n == (withArg ? 1 : 0)) break; }
				}
			s_Methods[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string message) { SendTo(mb, message, null, false); }
		internal static bool SendTo(MonoBehaviour mb, string message, object value) { return SendTo(mb, message, value, true); }
		static bool SendTo(MonoBehaviour mb, string message, object value, bool withArg)
		{
			MethodInfo m = FindMethod(mb.GetType(), message, withArg && value != null);
			if (m == null && withArg && value == null) m = FindMethod(mb.GetType(), message, true);
			if (m == null) return false;
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
				object r = m.Invoke(mb, args);
				if (r is IEnumerator e && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(new Coroutine(mb, e, message));
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (Exception ex) { Debug.LogException(ex); }
			return true;
		}

		// ---- lifecycle ----
		internal static void AwakeComponent(Component c)
		{
			if (c.m_Awoken || c.m_Destroyed) return;
			c.m_Awoken = true;
			if (!(c is MonoBehaviour mb)) return;
			Call(mb, "Awake");
			if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Call(mb, "OnEnable");
		}
		// Awake and OnEnable for a new tree (a copy from Instantiate).
		internal static void AwakeTree(GameObject go)
		{
			if (go.activeInHierarchy) ActiveChanged(go, true);
		}
		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed) continue;
				if (active)
				{
					if (!c.m_Awoken) AwakeComponent(c);
					else if (c is MonoBehaviour mb && mb.m_Enabled) Call(mb, "OnEnable");
				}
				else if (c is MonoBehaviour mb && c.m_Awoken)
				{
					StopCoroutines(mb, x => true);
					if (mb.m_Enabled) Call(mb, "OnDisable");
				}
			}
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				GameObject child = t.GetChild(i).gameObject;
				if (child.m_ActiveSelf && !child.m_Destroyed) ActiveChanged(child, active);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}
		static void RunPendingDestroys()
		{
			var due = s_PendingDestroy.Where(p => p.Value <= Time.time).ToList();
			s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) if (!p.Key.m_Destroyed) DestroyNow(p.Key);
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				bool wasActive = go.activeInHierarchy;
				if (wasActive) ActiveChanged(go, false);
				DestroyTree(go);
				go.transform.AttachTo(null);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb && mb.m_Awoken)
				{
					StopCoroutines(mb, x => true);
					CancelInvoke(mb, null);
					if (mb.m_Enabled && mb.m_GameObject.activeInHierarchy) Call(mb, "OnDisable");
					Call(mb, "OnDestroy");
				}
				c.m_Destroyed = true;
				c.m_GameObject?.m_Components.Remove(c);
				if (c is MonoBehaviour b) s_Behaviours.Remove(b);
			}
			else if (!(obj is Transform)) obj.m_Destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			Transform t = go.transform;
			for (int i = t.childCount - 1; i >= 0; i--) DestroyTree(t.GetChild(i).gameObject);
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb, x => true);
					CancelInvoke(mb, null);
					if (mb.m_Awoken) Call(mb, "OnDestroy");
					s_Behaviours.Remove(mb);
				}
				c.m_Destroyed = true;
			}
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		// ---- scenes ----
		internal static void QueueScene(string name, LoadSceneMode mode, AsyncOperation op)
		{
			s_PendingScenes.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
			s_PendingOps.Add(op);
		}
		static void LoadPendingScenes()
		{
			while (s_PendingScenes.Count > 0)
			{
				var p = s_PendingScenes[0]; AsyncOperation op = s_PendingOps[0];
				s_PendingScenes.RemoveAt(0); s_PendingOps.RemoveAt(0);
				LoadScene(p.Key, p.Value);
				op?.Finish();
			}
		}
		/// <summary>Loads a scene now (the first scene, before the frame loop): its objects are built by SceneLoader.</summary>
		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		internal static void LoadScene(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.transform.parent == null && !go.m_Kept) DestroyNow(go);
				SceneManager.s_Active = name;
				SceneManager.s_Loaded.Clear();
				Time.s_LevelLoadTime = Time.time;
			}
			if (!SceneManager.s_Loaded.Contains(name)) SceneManager.s_Loaded.Add(name);
			string prev = SceneManager.s_Loading;
			SceneManager.s_Loading = name;
			try { SceneLoader?.Invoke(name); }
			catch (Exception ex) { Debug.LogException(ex); }
			finally { SceneManager.s_Loading = prev; }
		}
		internal static void UnloadScene(string name)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null && go.m_Scene == name) DestroyNow(go);
			SceneManager.s_Loaded.Remove(name);
		}
		internal static void Quit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnApplicationQuit");
			QuitRequested = true;
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			s_Invokes.Add(new Invocation { target = mb, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return s_Invokes.Exists(i => i.target == (object)mb && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(inv) || inv.time > Time.time) continue;
				if (inv.target.m_Destroyed) { s_Invokes.Remove(inv); continue; }
				if (!inv.target.m_GameObject.activeInHierarchy) continue;
				if (inv.repeat > 0) inv.time += inv.repeat; else s_Invokes.Remove(inv);
				Call(inv.target, inv.method);
			}
		}

		// ---- coroutines ----
		internal static void StartCoroutine(Coroutine co)
		{
			s_Coroutines.Add(co);
			Step(co);
		}
		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == (object)mb && match(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
		}
		static void Step(Coroutine co)
		{
			co.m_StepFrame = Time.frameCount;
			co.m_Wait = null;
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { Finish(co); return; }
				IEnumerator e = co.m_Stack.Peek();
				bool moved;
				try { moved = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
				if (!moved) { co.m_Stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = y;
				if (y is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
				return;
			}
		}
		static void Finish(Coroutine co) { co.m_Done = true; s_Coroutines.Remove(co); }

		static void ResumeCoroutines(Phase phase)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || co.m_Owner.m_Destroyed) { s_Coroutines.Remove(co); continue; }
				if (Ready(co, phase)) Step(co);
			}
		}
		static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed && co.m_StepFrame < Time.frameCount;
			if (phase != Phase.Update) return false;
			if (w is Coroutine c) return c.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			if (w is WaitForSeconds) return Time.time >= co.m_ResumeAt && co.m_StepFrame < Time.frameCount;
			return co.m_StepFrame < Time.frameCount;
		}
	}
}
