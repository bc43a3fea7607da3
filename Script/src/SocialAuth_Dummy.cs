/*
 * No-op social login provider, created once on a persistent GameObject. It always reports itself
 * initialized and returns an empty login ID. Init, Login and ExitGame never invoke their
 * callbacks; only Logout answers, with code 0.
 */
using System;
using UnityEngine;

public class SocialAuth_Dummy : MonoBehaviour, SocialAuthInterface
{

	private static SocialAuthInterface _instance = null;

	public static SocialAuthInterface InitInstance()
	{
		if (_instance == null) {
			Debug.Log("SocialAuth_Dummy Init");

			GameObject obj = new GameObject("SocialAuth_Dummy");
			GameObject.DontDestroyOnLoad(obj);
			_instance = obj.AddComponent<SocialAuth_Dummy>();
		}
		

		return _instance;
	}

	//---------------------------------
	public void Init (Action onInitComplete = null, Action onHideUnity = null )
	{
	}
	public void ShowFloatFrame ()
	{
	}	
	
	public bool isInitialized ()
	{
		return true;
	}
	
	public string GetLoginID ()
	{
		return string.Empty;
	}
	
	public void ExitGame (Action<int,object> onResult)
	{
	}
	
	public void Logout (Action<int,object> onResult)
	{
		if (onResult != null) onResult(0, null);
	}
	
	public void Login (Action<int,object> onResult)
	{
	}

	private Action<int, object> onLoginResultCallback;

	/// <summary>
	/// Destroys the host object and clears _instance, so the next InitInstance builds a fresh one.
	/// </summary>
	public void Release ()
	{
		GameObject obj = this.gameObject;
		Destroy(obj);

		_instance = null;
	}
}
