using UnityEngine;

/// <summary>
/// One live component of type T. instance finds it in the scene or makes a kept object holding it.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T m_Instance;
	private static bool m_isQuitting = false;

	public static T instance
	{
		get
		{
			if (m_Instance == null)
			{
				if (m_isQuitting)
					return null;

				m_Instance = (T)Object.FindObjectOfType(typeof(T));
				if (m_Instance == null)
				{
					GameObject go = new GameObject(typeof(T).ToString());
					// AddComponent runs Awake, which sets m_Instance.
					T comp = go.AddComponent<T>();
					if (m_Instance == null)
						m_Instance = comp;
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// True when no instance lives (never made, or already destroyed).
	/// </summary>
	public static bool isDestroyed()
	{
		return m_Instance == null;
	}

	protected virtual void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		m_Instance = (T)this;
		if (transform.parent == null)
			DontDestroyOnLoad(gameObject);
		Initialize();
	}

	protected virtual void Initialize()
	{
	}

	void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	void OnApplicationQuit()
	{
		m_isQuitting = true;
	}
}
