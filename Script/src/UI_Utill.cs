using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using fastJSON;
using Object = UnityEngine.Object;

/// <summary>
/// Shared UI helpers: finding and closing screens, panel depths, sprites and job textures, layers,
/// the lobby position of the player, and a kept instance (Get) for work that needs coroutines.
/// </summary>
public class UI_Utill : MonoSingleton<UI_Utill>
{
	/// <summary>
	/// Where characters stand while shown inside UI screens; never sent as a world position.
	/// </summary>
	public static Vector3 uiBasePos = new Vector3(0f, -1000f, 0f);

	/// <summary>
	/// Screens to open when the lobby is entered next (key: what to open, value: its option).
	/// </summary>
	public static MetaBase LobbyEnterSequence
	{
		get
		{
			if (ms_LobbyEnterSequence == null)
			{
				GameObject go = new GameObject("LobbyEnterSequence");
				DontDestroyOnLoad(go);
				ms_LobbyEnterSequence = go.AddComponent<MetaBase>();
			}
			return ms_LobbyEnterSequence;
		}
	}
	private static MetaBase ms_LobbyEnterSequence;

	/// <summary>
	/// Text copied by the player (kept in the client).
	/// </summary>
	public static string clipBoard = string.Empty;

	public bool isNowRelogin = false;

	private static GameObject ms_DragRoot;
	private static Quaternion ms_LastLobbyRotation = Quaternion.identity;
	private static Dictionary<UIWidget, Color> ms_GrayOriginal = new Dictionary<UIWidget, Color>();

	public static UI_Utill Get()
	{
		return instance;
	}

	#region Instance work
	/// <summary>
	/// Logs in again in place (LoginScene.Relogin); a second call while one runs does nothing.
	/// </summary>
	public void Relogin()
	{
		if (isNowRelogin)
			return;
		isNowRelogin = true;
		StartCoroutine(ReloginSeq());
	}

	private IEnumerator ReloginSeq()
	{
		yield return StartCoroutine(LoginScene.Relogin(null));
		isNowRelogin = false;
	}

	/// <summary>
	/// Loads an image; onEnd gets success, the index given and the texture.
	/// </summary>
	public void DownLoadImage(int index, string url, Action<bool, int, Texture2D> onEnd)
	{
		StartCoroutine(DownLoadImageSeq(index, url, onEnd));
	}

	private IEnumerator DownLoadImageSeq(int index, string url, Action<bool, int, Texture2D> onEnd)
	{
		WWW www = new WWW(url);
		while (!www.isDone)
			yield return null;

		bool isSucc = string.IsNullOrEmpty(www.error) && www.texture != null;
		if (onEnd != null)
			onEnd(isSucc, index, isSucc ? www.texture : null);
	}

	/// <summary>
	/// The device's own IPv4 address (empty when it has none).
	/// </summary>
	public void GetIP(Action<string> onEnd)
	{
		string ip = string.Empty;
		try
		{
			foreach (IPAddress addr in Dns.GetHostAddresses(Dns.GetHostName()))
			{
				if (addr.AddressFamily == AddressFamily.InterNetwork)
				{
					ip = addr.ToString();
					break;
				}
			}
		}
		catch (Exception e)
		{
			A2X.LogWarning("GetIP : " + e.Message);
		}
		if (onEnd != null)
			onEnd(ip);
	}

	/// <summary>
	/// With the given chance (percent) offers the recommended package products; onEnd(true) runs
	/// when the offer was shown and closed, onEnd(false) when none was shown.
	/// </summary>
	public void CheckRecommendShop(int probability, Action<bool> onEnd)
	{
		if (UnityEngine.Random.Range(0, 100) >= probability)
		{
			if (onEnd != null)
				onEnd(false);
			return;
		}

		ClientNet.webServer.REQ_ShopList("Package", (rcode, data) =>
		{
			if (rcode != 0 || data == null || data.Count == 0)
			{
				if (onEnd != null)
					onEnd(false);
				return;
			}

			PopRecommendShop.Create(null, data);
			if (GetA2XComponent<PopRecommendShop>() == null)
			{
				if (onEnd != null)
					onEnd(false);
				return;
			}
			EventManager.addEventListener("PopRecommendShop destroy", (e) =>
			{
				EventManager.removeEventListener(e);
				if (onEnd != null)
					onEnd(true);
			});
		});
	}
	#endregion

	#region Web
	/// <summary>
	/// Downloads text: onProgress gets 0..1 while it loads, then onDone the text or onError the error.
	/// </summary>
	public static void GetWebText(string url, Action<string> onDone, Action<float> onProgress = null, Action<string> onError = null)
	{
		instance.StartCoroutine(GetWebTextSeq(url, onDone, onProgress, onError));
	}

	private static IEnumerator GetWebTextSeq(string url, Action<string> onDone, Action<float> onProgress, Action<string> onError)
	{
		WWW www = new WWW(url);
		while (!www.isDone)
		{
			if (onProgress != null)
				onProgress(www.progress);
			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			if (onError != null)
				onError(www.error);
			yield break;
		}
		if (onProgress != null)
			onProgress(1f);
		if (onDone != null)
			onDone(www.text);
	}

	/// <summary>
	/// Opens the mail app with the log.
	/// </summary>
	public static void SendLogMail(string title, string body)
	{
		Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(title ?? string.Empty) + "&body=" + Uri.EscapeDataString(body ?? string.Empty));
	}

	public static void ApplicationQuit(object o = null)
	{
		Application.Quit();
	}
	#endregion

	#region Screens
	/// <summary>
	/// The live screen of type T, newest first; null when none.
	/// </summary>
	public static T GetA2XComponent<T>() where T : A2X_UI_Base
	{
		List<A2X_UI_Base> list = A2X_UI_Base.UIList;
		for (int i = list.Count - 1; i >= 0; i--)
		{
			T ui = list[i] as T;
			if (ui != null)
				return ui;
		}
		return null;
	}

	/// <summary>
	/// The first T under the UI root, hidden ones included.
	/// </summary>
	public static T GetComponentFromRoot<T>() where T : Component
	{
		if (NGUIScene.guiRoot == null)
			NGUIScene.guiRoot = GameObject.Find("UI Root");
		if (NGUIScene.guiRoot == null)
			return null;
		return NGUIScene.guiRoot.GetComponentInChildren<T>(true);
	}

	public static void SetActive<T>(bool isActive) where T : Component
	{
		T comp = GetComponentFromRoot<T>();
		if (comp != null)
			comp.gameObject.SetActive(isActive);
	}

	/// <summary>
	/// Destroys every T under the UI root; instantly destroys at once instead of at frame end.
	/// True when one was found.
	/// </summary>
	public static bool Destroy<T>(bool instantly = true) where T : Component
	{
		bool found = false;
		if (NGUIScene.guiRoot == null)
			return false;
		foreach (T comp in NGUIScene.guiRoot.GetComponentsInChildren<T>(true))
		{
			if (comp == null)
				continue;
			found = true;
			if (instantly)
				DestroyImmediate(comp.gameObject);
			else
				Object.Destroy(comp.gameObject);
		}
		return found;
	}

	/// <summary>
	/// Destroys every open popup and full-screen popup.
	/// </summary>
	public static void CloseAllPopUp()
	{
		foreach (A2X_UI_Base ui in A2X_UI_Base.UIList.ToArray())
		{
			if (ui is A2X_PopupBase || ui is A2X_Full_Popup)
				Object.Destroy(ui.gameObject);
		}
	}

	/// <summary>
	/// Hides every active screen except the given ones; the hidden ones are returned for
	/// Recover_A2X_UI.
	/// </summary>
	public static List<A2X_UI_Base> HideAll_A2X_UI(A2X_UI_Base[] except)
	{
		List<A2X_UI_Base> hidden = new List<A2X_UI_Base>();
		foreach (A2X_UI_Base ui in A2X_UI_Base.UIList.ToArray())
		{
			if (ui == null || !ui.gameObject.activeSelf)
				continue;
			if (except != null && Array.IndexOf(except, ui) >= 0)
				continue;
			ui.gameObject.SetActive(false);
			hidden.Add(ui);
		}
		return hidden;
	}

	public static void Recover_A2X_UI(List<A2X_UI_Base> hidden)
	{
		if (hidden == null)
			return;
		foreach (A2X_UI_Base ui in hidden)
		{
			if (ui != null)
				ui.gameObject.SetActive(true);
		}
		hidden.Clear();
	}
	#endregion

	#region Panel depth
	private static List<UIPanel> Panels(GameObject go)
	{
		List<UIPanel> list = new List<UIPanel>();
		if (go != null)
			list.AddRange(go.GetComponentsInChildren<UIPanel>(true));
		return list;
	}

	/// <summary>
	/// The panel of highest depth in go and below it.
	/// </summary>
	public static UIPanel GetTopDepthPanel(GameObject go, bool activeOnly = false)
	{
		UIPanel top = null;
		foreach (UIPanel p in Panels(go))
		{
			if (activeOnly && !p.gameObject.activeInHierarchy)
				continue;
			if (top == null || p.depth > top.depth)
				top = p;
		}
		return top;
	}

	/// <summary>
	/// Shifts every panel depth of go by gap.
	/// </summary>
	public static void AddPanelDepth(GameObject go, int gap)
	{
		foreach (UIPanel p in Panels(go))
			p.depth += gap;
	}

	/// <summary>
	/// Puts go's panels above the panels of under (its lowest panel at under's top + gap). Without
	/// force, a go already above stays. Returns the shift made, -1 when none.
	/// </summary>
	public static int SetPanelDepthUp(GameObject under, GameObject go, int gap = 1, bool force = false)
	{
		List<UIPanel> mine = Panels(go);
		if (mine.Count == 0)
			return -1;

		int top = 0;
		foreach (UIPanel p in Panels(under))
		{
			if (go != null && p.transform.IsChildOf(go.transform))
				continue;
			top = Math.Max(top, p.depth);
		}
		int low = mine.Min(p => p.depth);
		int shift = top + gap - low;
		if (shift == 0 || (shift < 0 && !force))
			return -1;
		AddPanelDepth(go, shift);
		return shift;
	}

	/// <summary>
	/// Puts go's panels below the lowest panel of over. Returns the (negative) shift made, -1 when
	/// none.
	/// </summary>
	public static int SetPanelDepthDown(GameObject over, GameObject go, int gap = 1)
	{
		List<UIPanel> mine = Panels(go);
		List<UIPanel> others = Panels(over);
		if (mine.Count == 0 || others.Count == 0)
			return -1;

		int bottom = others.Min(p => p.depth);
		int high = mine.Max(p => p.depth);
		int shift = bottom - gap - high;
		if (shift >= 0)
			return -1;
		AddPanelDepth(go, shift);
		return shift;
	}

	/// <summary>
	/// Orders the widgets of the children of root by distance (nearer drawn on top). Each child
	/// gets a block of widgetGap depths; a negative widgetGap measures it from the children.
	/// Returns the gap used.
	/// </summary>
	public static int ZOrderSorting(Transform root, int widgetGap)
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < root.childCount; i++)
			children.Add(root.GetChild(i));

		if (widgetGap < 0)
		{
			widgetGap = 1;
			foreach (Transform child in children)
			{
				UIWidget[] ws = child.GetComponentsInChildren<UIWidget>(true);
				if (ws.Length > 0)
					widgetGap = Math.Max(widgetGap, ws.Max(w => w.depth) - ws.Min(w => w.depth) + 1);
			}
		}

		children.Sort((a, b) => b.localPosition.z.CompareTo(a.localPosition.z));
		for (int i = 0; i < children.Count; i++)
		{
			UIWidget[] ws = children[i].GetComponentsInChildren<UIWidget>(true);
			if (ws.Length == 0)
				continue;
			int min = ws.Min(w => w.depth);
			foreach (UIWidget w in ws)
				w.depth = w.depth - min + i * widgetGap;
		}
		return widgetGap;
	}

	public static void setRenderQ(GameObject go, int renderQueue)
	{
		if (go == null)
			return;
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
		{
			if (r.sharedMaterial != null)
				r.sharedMaterial.renderQueue = renderQueue;
		}
	}
	#endregion

	#region Drag
	/// <summary>
	/// Makes the object dragged items are moved under while dragged, as a child of root.
	/// </summary>
	public static GameObject SetDragRoot(GameObject root)
	{
		ClearDragRoot();
		ms_DragRoot = new GameObject("DragRoot");
		if (root != null)
		{
			ms_DragRoot.transform.parent = root.transform;
			ms_DragRoot.layer = root.layer;
		}
		ms_DragRoot.transform.localPosition = Vector3.zero;
		ms_DragRoot.transform.localScale = Vector3.one;
		return ms_DragRoot;
	}

	public static void ClearDragRoot()
	{
		if (ms_DragRoot != null)
			Object.Destroy(ms_DragRoot);
		ms_DragRoot = null;
	}
	#endregion

	#region Widgets
	public static Vector3 GetMouseScreenPos()
	{
		if (Input.touchCount > 0)
		{
			Vector2 p = Input.GetTouch(0).position;
			return new Vector3(p.x, p.y, 0f);
		}
		return Input.mousePosition;
	}

	private static Camera UICamera3D(GameObject go)
	{
		int layer = go != null ? go.layer : LayerMask.NameToLayer("NGUI");
		return NGUITools.FindCameraForLayer(layer);
	}

	/// <summary>
	/// True when the pointer is over the widget's rectangle.
	/// </summary>
	public static bool IsHoverWidget(UIWidget widget)
	{
		if (widget == null || !widget.gameObject.activeInHierarchy)
			return false;
		Camera cam = UICamera3D(widget.gameObject);
		if (cam == null)
			return false;

		Vector3 world = cam.ScreenToWorldPoint(GetMouseScreenPos());
		Vector3 local = widget.transform.InverseTransformPoint(world);
		return Mathf.Abs(local.x) <= widget.width * 0.5f && Mathf.Abs(local.y) <= widget.height * 0.5f;
	}

	/// <summary>
	/// World position of the middle of the object's widget.
	/// </summary>
	public static Vector3 GetCenter(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w == null)
			w = go.GetComponentInChildren<UIWidget>();
		return w != null ? w.transform.position : go.transform.position;
	}

	/// <summary>
	/// A 3D world position as a position under the UI root; z keeps the distance from the camera.
	/// </summary>
	public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCamera = null)
	{
		if (worldCamera == null)
			worldCamera = Camera.main;
		Camera uiCam = UICamera3D(NGUIScene.guiRoot);
		if (worldCamera == null || uiCam == null || NGUIScene.guiRoot == null)
			return worldPos;

		Vector3 screen = worldCamera.WorldToScreenPoint(worldPos);
		Vector3 uiWorld = uiCam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
		Vector3 local = NGUIScene.guiRoot.transform.InverseTransformPoint(uiWorld);
		local.z = screen.z;
		return local;
	}

	/// <summary>
	/// Places widget beside the label ("top", "bottom", "left", "right"), gap units away.
	/// </summary>
	public static void AttachWidgetToLabel(UILabel label, UIWidget widget, string side, int gap)
	{
		if (label == null || widget == null)
			return;
		widget.transform.parent = label.transform;
		Vector3 pos = Vector3.zero;
		switch (side)
		{
			case "top":    pos.y = label.height * 0.5f + gap + widget.height * 0.5f; break;
			case "bottom": pos.y = -(label.height * 0.5f + gap + widget.height * 0.5f); break;
			case "left":   pos.x = -(label.width * 0.5f + gap + widget.width * 0.5f); break;
			case "right":  pos.x = label.width * 0.5f + gap + widget.width * 0.5f; break;
		}
		widget.transform.localPosition = pos;
		widget.transform.localScale = Vector3.one;
	}

	public static UISprite AddSprite(GameObject parent, string atlasName, string spriteName)
	{
		GameObject go = new GameObject(spriteName);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = NGUIScene.GetAtlas(atlasName);
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static void setTexture(UISprite sprite, string atlasName, string spriteName, bool makePixelPerfect = false)
	{
		if (sprite == null)
			return;
		sprite.atlas = NGUIScene.GetAtlas(atlasName);
		sprite.spriteName = spriteName;
		if (makePixelPerfect)
			sprite.MakePixelPerfect();
	}

	public static void setItemTexture(UISprite sprite, ItemBase item, bool makePixelPerfect = false)
	{
		if (item == null)
			return;
		setTexture(sprite, GetItemAtlas(item), item.Icon, makePixelPerfect);
	}

	/// <summary>
	/// Name of the atlas holding the item's icon.
	/// </summary>
	public static string GetItemAtlas(ItemBase item)
	{
		if (item is WeaponInfo)
			return "iconWeapon";
		if (item is ArmorInfo)
			return "iconArmor";
		if (item is AccessoryInfo)
			return "iconAccessory";
		if (item is CostumeInfo)
			return "iconCostume";
		return "iconMaterial";
	}

	/// <summary>
	/// Enables or disables a button (its colliders); a disabled one is greyed, and color, when
	/// given, tints its labels.
	/// </summary>
	public static void ButtonEnable(Component button, bool enable)
	{
		if (button != null)
			ButtonEnable(button.gameObject, enable);
	}

	public static void ButtonEnable(Component button, bool enable, Color color)
	{
		if (button != null)
			ButtonEnable(button.gameObject, enable, color);
	}

	public static void ButtonEnable(GameObject button, bool enable)
	{
		if (button == null)
			return;
		foreach (Collider col in button.GetComponentsInChildren<Collider>(true))
			col.enabled = enable;
		SetGrayScale(button, !enable);
	}

	public static void ButtonEnable(GameObject button, bool enable, Color color)
	{
		ButtonEnable(button, enable);
		if (button == null)
			return;
		foreach (UILabel label in button.GetComponentsInChildren<UILabel>(true))
			label.color = color;
	}

	/// <summary>
	/// Greys every widget of the object, or gives them back their colours.
	/// </summary>
	public static void SetGrayScale(GameObject go, bool isGray)
	{
		if (go == null)
			return;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
		{
			if (isGray)
			{
				if (!ms_GrayOriginal.ContainsKey(w))
					ms_GrayOriginal[w] = w.color;
				Color c = ms_GrayOriginal[w];
				float g = c.r * 0.3f + c.g * 0.59f + c.b * 0.11f;
				w.color = new Color(g * 0.6f, g * 0.6f, g * 0.6f, c.a);
			}
			else
			{
				Color c;
				if (ms_GrayOriginal.TryGetValue(w, out c))
				{
					w.color = c;
					ms_GrayOriginal.Remove(w);
				}
			}
		}
	}

	public static void SetMonoBehaviourEnable<T>(GameObject go, bool enable) where T : MonoBehaviour
	{
		if (go == null)
			return;
		foreach (T comp in go.GetComponentsInChildren<T>(true))
			comp.enabled = enable;
	}
	#endregion

	#region Jobs and elements
	/// <summary>
	/// Base texture name of a hero job (the job's icon name in the hero table).
	/// </summary>
	public static string GetHeroJobBaseTxtrName(string job)
	{
		HeroInfo info = HeroData.GetDataByJob(job);
		if (info != null && !string.IsNullOrEmpty(info.Icon))
			return info.Icon;
		return string.IsNullOrEmpty(job) ? string.Empty : job.ToLower();
	}

	/// <summary>
	/// prefix + the actor's base texture name + postfix. Allies use their table icon name, heroes
	/// their job's name with the gender postfix.
	/// </summary>
	public static string GetJobBaseTxtrName(CActor actor, string prefix, string postfix = "")
	{
		if (actor == null)
			return string.Empty;
		string baseName;
		if (actor is CAlly)
		{
			AllyCharacterInfo info = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(actor.Status.ID);
			baseName = info != null ? info.Icon : actor.Status.ID;
		}
		else
			baseName = GetHeroJobBaseTxtrName(actor.Status.JOB) + actor.GetGenderPostFix();
		return prefix + baseName + postfix;
	}

	public static string GetJobIcon(CActor actor)
	{
		return GetJobBaseTxtrName(actor, "icon_");
	}

	public static void SetJobIcon(UISprite sprite, string job)
	{
		if (sprite == null)
			return;
		sprite.atlas = NGUIScene.GetAtlas("iconJob");
		sprite.spriteName = "job_" + (job ?? string.Empty).ToLower();
	}

	/// <summary>
	/// Sets the actor's picture of the given kind ("illust", "battle" ...).
	/// </summary>
	public static void SetJobTexture(UITexture texture, CActor actor, string type)
	{
		if (texture == null || actor == null)
			return;
		Texture2D tex = ResourceDB.GetTextureData(GetJobBaseTxtrName(actor, string.Empty, "_" + type));
		if (tex != null)
			texture.mainTexture = tex;
	}

	/// <summary>
	/// An ally's picture from its table record, before any actor is made.
	/// </summary>
	public static void SetJobTexture(UITexture texture, AllyCharacterInfo info, string type)
	{
		if (texture == null || info == null)
			return;
		Texture2D tex = ResourceDB.GetTextureData(info.Icon + "_" + type);
		if (tex != null)
			texture.mainTexture = tex;
	}

	/// <summary>
	/// The actor's picture prefab of the given kind, made as a new object (null when missing).
	/// </summary>
	public static GameObject GetJobImagePrefab(CActor actor, string type)
	{
		if (actor == null)
			return null;
		string name = GetJobBaseTxtrName(actor, "illust_", "_" + type);
		if (ResourceDB.GetPrefab(name) == null)
			return null;
		return ResourceDB.CreateInstance(name);
	}

	/// <summary>
	/// Puts the actor's picture prefab where the old widget is (same parent, place and depth) and
	/// returns it; the caller removes the old one.
	/// </summary>
	public static GameObject JobImageSwap(UIWidget old, CActor actor, string type)
	{
		GameObject go = GetJobImagePrefab(actor, type);
		if (go == null || old == null)
			return go;

		go.transform.parent = old.transform.parent;
		go.transform.localPosition = old.transform.localPosition;
		go.transform.localRotation = old.transform.localRotation;
		go.transform.localScale = old.transform.localScale;
		go.layer = old.gameObject.layer;
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
			w.depth = old.depth;
		return go;
	}

	public static void SetElementalTexture(UITexture texture, string element, string type)
	{
		if (texture == null || string.IsNullOrEmpty(element))
			return;
		Texture2D tex = ResourceDB.GetTextureData(type + "_" + element.ToLower());
		if (tex != null)
			texture.mainTexture = tex;
	}

	public static void SetElementalTexture(UITexture texture, CActor actor, string type)
	{
		if (actor != null)
			SetElementalTexture(texture, actor.Status.ATTR, type);
	}

	public static void SetAttrbuteIcon(UISprite sprite, string element)
	{
		if (sprite == null)
			return;
		sprite.gameObject.SetActive(!string.IsNullOrEmpty(element));
		sprite.spriteName = "attr_" + (element ?? string.Empty).ToLower();
	}

	public static void SetBgSprite(UISprite sprite, string element)
	{
		if (sprite == null)
			return;
		sprite.spriteName = "bg_" + (element ?? string.Empty).ToLower();
	}

	public static string translateJob(string job)
	{
		if (string.IsNullOrEmpty(job))
			return string.Empty;
		return LM.Tr("KEY_" + job);
	}

	public static string translateClass(string className)
	{
		if (string.IsNullOrEmpty(className))
			return string.Empty;
		return LM.Tr("KEY_" + className);
	}
	#endregion

	#region Characters and items
	/// <summary>
	/// Remembers where the player stands in the lobby; with toUIBase the player is then moved to
	/// uiBasePos, out of the lobby view, for a screen that shows characters.
	/// </summary>
	public static void SaveLobbyPlayerPlace(bool toUIBase = true)
	{
		if (PlayerHeros.Player == null)
			return;
		if (PlayerHeros.Player.Position != uiBasePos)
		{
			PlayerHeros.LastLobbyPosition = PlayerHeros.Player.Position;
			ms_LastLobbyRotation = PlayerHeros.Player.Rotation;
		}
		if (toUIBase)
			PlayerHeros.Player.Position = uiBasePos;
	}

	/// <summary>
	/// Puts the player back where SaveLobbyPlayerPlace found it.
	/// </summary>
	public static void PlaceLobbyPlayerCharacter()
	{
		if (PlayerHeros.Player == null || PlayerHeros.LastLobbyPosition == Vector3.zero)
			return;
		PlayerHeros.Player.Position = PlayerHeros.LastLobbyPosition;
		PlayerHeros.Player.Rotation = ms_LastLobbyRotation;
	}

	/// <summary>
	/// Lines the hero and the allies up at uiBasePos, where UI screens show them.
	/// </summary>
	public static void PlaceCharListForUI<T>(CActor hero, List<T> allies) where T : CActor
	{
		if (hero != null)
			hero.Position = uiBasePos;
		if (allies == null)
			return;
		for (int i = 0; i < allies.Count; i++)
		{
			if (allies[i] != null)
				allies[i].Position = uiBasePos + Vector3.right * 2f * (i + 1);
		}
	}

	/// <summary>
	/// Level of a character with the exp; percent is the part of that level filled, minExp and
	/// nextExp its span.
	/// </summary>
	public static int CalcCharacterExp(int exp, out float percent, out int minExp, out int nextExp)
	{
		LevelExpInfo info = LevelExpData.GetLvFromExpInfo(exp);
		if (info == null)
		{
			percent = 0f;
			minExp = 0;
			nextExp = 0;
			return 1;
		}
		minExp = info.MinExp;
		nextExp = info.Exp;
		int span = info.Exp - info.MinExp;
		percent = span > 0 ? Mathf.Clamp01((float)(exp - info.MinExp) / span) : 1f;
		return info.Level;
	}

	/// <summary>
	/// Slot order of an equipment type (as EquipSlot: weapon, body, helmet, hand, pants, foot,
	/// accessory).
	/// </summary>
	private static int SlotOrder(string type)
	{
		EquipSlot slot;
		if (Enum.TryParse<EquipSlot>(type, out slot) || Enum.TryParse<EquipSlot>("Armor_" + type, out slot))
			return (int)slot;
		return (int)EquipSlot.MAX;
	}

	public static void SetSortIndex(EquipItemBase item)
	{
		if (item != null)
			item.sortIndex = SlotOrder(item.Type);
	}

	/// <summary>
	/// Orders equipment by slot, after the order already given.
	/// </summary>
	public static IOrderedEnumerable<EquipInvenItem> GetEquipSortList(List<EquipInvenItem> list, IOrderedEnumerable<EquipInvenItem> order)
	{
		if (order != null)
			return order.ThenBy(a => SlotOrder(a.GetStaticInfo().Type));
		return list.OrderBy(a => SlotOrder(a.GetStaticInfo().Type));
	}

	/// <summary>
	/// Applies the items a reply says were used up: "delete_items" (uids) leave the inventory, and
	/// "materials" ({uid, count}) set the material counts (unless isMaterialUpdate is false).
	/// </summary>
	public static void MakeDeleteItemList(JsonData data, bool isMaterialUpdate = true)
	{
		if (data == null)
			return;

		JsonData deletes = data.GetObject("delete_items");
		if (deletes != null && deletes.ListData != null)
		{
			for (int i = 0; i < deletes.Count; i++)
			{
				if (deletes[i] != null)
					PlayerInventory.RemoveItem(deletes[i].ToString());
			}
		}

		if (!isMaterialUpdate)
			return;
		JsonData materials = data.GetObject("materials");
		if (materials != null && materials.ListData != null)
		{
			for (int i = 0; i < materials.Count; i++)
			{
				JsonData mat = materials[i] as JsonData;
				if (mat != null)
					PlayerInventory.UpdataMaterialItemCount(mat.GetString("uid"), mat.GetInt("count"));
			}
		}
	}

	/// <summary>
	/// Fills the bars from curValue through lvGap level-ups to nextValue: next runs ahead, cur
	/// follows at each level; onLevelUp gets the levels gained so far, onEnd runs at the end.
	/// </summary>
	public static IEnumerator ShowProgressBar(GameObject owner, float curValue, float nextValue, int lvGap, UIProgressBar cur, UIProgressBar next, Action<int> onLevelUp, Action onEnd = null)
	{
		const float speed = 1.5f;
		float value = curValue;
		for (int lv = 0; lv <= lvGap; lv++)
		{
			if (owner == null)
				yield break;
			float target = lv < lvGap ? 1f : nextValue;
			while (value < target)
			{
				value = Mathf.Min(target, value + Time.deltaTime * speed);
				next.value = value;
				yield return null;
			}
			if (lv < lvGap)
			{
				value = 0f;
				cur.value = 0f;
				next.value = 0f;
				if (onLevelUp != null)
					onLevelUp(lv + 1);
			}
		}
		if (lvGap == 0 && cur != null)
			cur.value = curValue;
		if (onEnd != null)
			onEnd();
	}
	#endregion

	#region Objects and layers
	public static bool IsDestroyed(Object obj)
	{
		return obj == null;
	}

	public static GameObject findGameObjectRecursively(GameObject root, string name)
	{
		if (root == null)
			return null;
		Transform t = Utils.FindChildByName(name, root.transform) ?? root.transform.Find(name);
		return t != null ? t.gameObject : null;
	}

	/// <summary>
	/// The nearest object of the name among go and its parents.
	/// </summary>
	public static GameObject findGameObjectRecursivelyToParent(GameObject go, string name)
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			if (t.name == name)
				return t.gameObject;
		}
		return null;
	}

	public static T FindGameObjectGetComponent<T>(GameObject root, string name) where T : Component
	{
		GameObject go = findGameObjectRecursively(root, name);
		return go != null ? go.GetComponent<T>() : null;
	}

	public static T GetComponentRecursively<T>(GameObject root) where T : Component
	{
		return root != null ? root.GetComponentInChildren<T>(true) : null;
	}

	public static List<T> GetComponentsRecursively<T>(GameObject root) where T : Component
	{
		List<T> list = new List<T>();
		GetComponentsRecursively<T>(root, list);
		return list;
	}

	public static void GetComponentsRecursively<T>(GameObject root, List<T> list) where T : Component
	{
		if (root != null)
			list.AddRange(root.GetComponentsInChildren<T>(true));
	}

	/// <summary>
	/// The nearest T on go or its parents.
	/// </summary>
	public static T GetComponentToParent<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	public static T GetComponentToParent<T>(Component comp) where T : Component
	{
		return comp != null ? GetComponentToParent<T>(comp.gameObject) : null;
	}

	public static void DestroyAllChild(GameObject go)
	{
		if (go == null)
			return;
		for (int i = go.transform.childCount - 1; i >= 0; i--)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			// Moved out at once, so a grid repositioned right after no longer counts it.
			child.transform.parent = null;
			Object.Destroy(child);
		}
	}

	public static void DestroyImmediateAllChild(GameObject go)
	{
		if (go == null)
			return;
		for (int i = go.transform.childCount - 1; i >= 0; i--)
			DestroyImmediate(go.transform.GetChild(i).gameObject);
	}

	public static int GetLayerMask(GameObject go)
	{
		return go != null ? go.layer : 0;
	}

	public static void ChangeLayerMask(GameObject go, string layerName)
	{
		ChangeLayerMask(go, LayerMask.NameToLayer(layerName));
	}

	public static void ChangeLayerMask(GameObject go, int layer)
	{
		ChangeAllLayerMask(go, layer);
	}

	/// <summary>
	/// Sets the layer of go and everything below it.
	/// </summary>
	public static void ChangeAllLayerMask(GameObject go, int layer)
	{
		if (go == null)
			return;
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; i++)
			ChangeAllLayerMask(go.transform.GetChild(i).gameObject, layer);
	}

	/// <summary>
	/// True when the middle of the bounds is in the camera's view.
	/// </summary>
	public static bool IsVisibleFrom(Bounds bounds, Camera cam)
	{
		if (cam == null)
			return false;
		Vector3 v = cam.WorldToViewportPoint(bounds.center);
		return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
	}

	public static void UnloadUnusedAssetsGC()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
	#endregion

	#region Text
	/// <summary>
	/// "h:mm:ss" with hours, "mm:ss" (minutes may pass 59) without.
	/// </summary>
	public static string SecToTimeStr(int sec, bool withHour = true)
	{
		if (sec < 0)
			sec = 0;
		if (withHour)
			return string.Format("{0:D2}:{1:D2}:{2:D2}", sec / 3600, (sec / 60) % 60, sec % 60);
		return string.Format("{0:D2}:{1:D2}", sec / 60, sec % 60);
	}

	// Countdowns kept in double seconds show the whole seconds.
	public static string SecToTimeStr(double sec, bool withHour = true)
	{
		return SecToTimeStr((int)sec, withHour);
	}

	public static string RandomString(int length)
	{
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		StringBuilder sb = new StringBuilder(length);
		for (int i = 0; i < length; i++)
			sb.Append(chars[UnityEngine.Random.Range(0, chars.Length)]);
		return sb.ToString();
	}

	public static string ColorToHex(Color color, bool withAlpha = true)
	{
		int r = Mathf.RoundToInt(Mathf.Clamp01(color.r) * 255f);
		int g = Mathf.RoundToInt(Mathf.Clamp01(color.g) * 255f);
		int b = Mathf.RoundToInt(Mathf.Clamp01(color.b) * 255f);
		string hex = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
		if (withAlpha)
			hex += Mathf.RoundToInt(Mathf.Clamp01(color.a) * 255f).ToString("X2");
		return hex;
	}

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA" (a leading '#' is allowed).
	/// </summary>
	public static Color HexToColor(string hex)
	{
		if (string.IsNullOrEmpty(hex))
			return Color.white;
		hex = hex.TrimStart('#');
		float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
		float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
		float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
		float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
		return new Color(r, g, b, a);
	}

	public static string DictToString<K, V>(IDictionary<K, V> dict)
	{
		if (dict == null)
			return "null";
		StringBuilder sb = new StringBuilder("{");
		foreach (KeyValuePair<K, V> pair in dict)
		{
			if (sb.Length > 1)
				sb.Append(", ");
			sb.Append(pair.Key).Append(" : ").Append(pair.Value);
		}
		return sb.Append("}").ToString();
	}

	public static string GetCallStack()
	{
		return new System.Diagnostics.StackTrace(1, true).ToString();
	}
	#endregion
}
