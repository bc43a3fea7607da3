using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen and popup made from a prefab under the UI root. Live screens are
/// registered so UI_Utill can find, hide and close them; with UseBackKey the back key closes the
/// newest one through OnClosePopup.
/// </summary>
public class A2X_UI_Base : MonoBehaviour
{
	/// <summary>
	/// Every screen created and not yet destroyed, oldest first.
	/// </summary>
	protected static List<A2X_UI_Base> ms_UIList = new List<A2X_UI_Base>();

	public bool UseBackKey = true;

	private bool m_isBackKeySubscribed = false;

	public static List<A2X_UI_Base> UIList
	{
		get
		{
			ms_UIList.RemoveAll(ui => ui == null);
			return ms_UIList;
		}
	}

	/// <summary>
	/// Loads the prefab at path (asset bundle first, then Resources) and adds it under the UI root.
	/// Null when the prefab is missing.
	/// </summary>
	public static T AddUI<T>(string path, bool initTransform = true) where T : Component
	{
		A2X.Log("AddUI : " + path);
		return GetUI<T>(NGUIScene.AddChild(path, initTransform));
	}

	/// <summary>
	/// As AddUI, with the prefab taken from Resources only.
	/// </summary>
	public static T AddUIFromResource<T>(string path, bool initTransform = true) where T : Component
	{
		A2X.Log("AddUIFromResource : " + path);
		return GetUI<T>(NGUIScene.AddChildFromRsc(path, initTransform));
	}

	private static T GetUI<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		T ui = go.GetComponent<T>();
		if (ui == null)
			ui = go.GetComponentInChildren<T>(true);
		return ui;
	}

	protected virtual void OnEnable()
	{
		if (!ms_UIList.Contains(this))
			ms_UIList.Add(this);

		if (UseBackKey)
			SubscribeBackKeyHandler();
	}

	protected virtual void OnDisable()
	{
		UnsubscribeBackKeyHandler();
	}

	/// <summary>
	/// The back key closes this screen through OnClosePopup (once, however often called).
	/// </summary>
	protected void SubscribeBackKeyHandler()
	{
		if (m_isBackKeySubscribed)
			return;
		BackKeyManager.Subscribe(BackKeyManager.BackKeyAction.ClosePopup, OnClosePopup);
		m_isBackKeySubscribed = true;
	}

	protected void UnsubscribeBackKeyHandler()
	{
		if (!m_isBackKeySubscribed)
			return;
		BackKeyManager.Unsubscribe(BackKeyManager.BackKeyAction.ClosePopup, OnClosePopup);
		m_isBackKeySubscribed = false;
	}

	protected virtual void OnDestroy()
	{
		ms_UIList.Remove(this);
		UnsubscribeBackKeyHandler();
	}

	/// <summary>
	/// Closes the screen (back key, close button). Screens with more to do override it.
	/// </summary>
	public virtual void OnClosePopup()
	{
		Destroy(gameObject);
	}
}
