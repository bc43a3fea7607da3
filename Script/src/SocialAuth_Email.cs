/*
 * ID-based login provider, created once on a persistent GameObject. Login reuses the stored
 * account ID if there is one; otherwise it shows the ID/password popup and records the entered ID.
 * Both paths report code 0.
 */
using System;
using UnityEngine;



public class SocialAuth_Email : MonoBehaviour, SocialAuthInterface
{
	private static SocialAuthInterface _instance = null;
	public static SocialAuthInterface InitInstance()
	{
		if (_instance == null)
		{
			Debug.Log("SocialAuth_Email Init");

			GameObject obj = new GameObject("SocialAuth_Email");
			GameObject.DontDestroyOnLoad(obj);
			_instance = obj.AddComponent<SocialAuth_Email>();
		}


		return _instance;
	}

	//---------------------------------
	public void Init(Action onInitComplete = null, Action onHideUnity = null)
	{
		if(onInitComplete != null) onInitComplete();
	}
	public void ShowFloatFrame()
	{ 		}

	public bool isInitialized()
	{
		return true;
	}

	/// <summary>
	/// Stays null until Login succeeds, so GetLoginID returns null before then.
	/// </summary>
	private string user_id;

	public string GetLoginID()
	{
		return user_id;
	}

	public void ExitGame(Action<int, object> onResult)
	{ }

	public void Logout(Action<int, object> onResult)
	{
		if(onResult != null) onResult(0, null);
	}

	public void Login(Action<int, object> onResult)
	{
		if (string.IsNullOrEmpty(UserAccount.accountID))
		{
			// onResult runs only when the popup calls back; the platform value it passes is not
			// used.
			PopIDAndPW.Pop((id, platform) => {
				user_id = id;
				onResult(0, null);
			});
		}
		else
		{
			// A stored account ID completes login at once, with no popup.
			user_id = UserAccount.accountID;
			onResult(0, null);
		}
	}

	public void Release ()
	{
		GameObject obj = this.gameObject;
		Destroy(obj);

		_instance = null;
	}
}
