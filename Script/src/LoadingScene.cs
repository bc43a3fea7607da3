using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Script of the "Loading" scene. Once the fade into it ends (StartLoadLevel), it loads
/// ms_AdditiveLevelName and the scenes added to it, runs every registered LoadingInterface in turn,
/// starts the level's scene script, then dispatches "LoadingScene end" and removes itself.
/// </summary>
public class LoadingScene : MonoBehaviour
{
	public static LoadingScene Instance = null;

	public static string ms_AdditiveLevelName = string.Empty;
	public static MapInfo ms_MapInfo = null;

	private static List<string> ms_AdditiveScenes = new List<string>();
	private static List<LoadingInterface> ms_LoadingInterfaces = new List<LoadingInterface>();

	private bool m_isStarted = false;

	public static void AddAdditiveScene(string sceneName)
	{
		if (string.IsNullOrEmpty(sceneName) || ms_AdditiveScenes.Contains(sceneName))
			return;
		ms_AdditiveScenes.Add(sceneName);
	}

	public static void AddLoadingInterface(LoadingInterface loading)
	{
		if (loading == null)
			return;
		ms_LoadingInterfaces.Add(loading);
	}

	public static void StartLoadLevel()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("LoadingScene");
			go.AddComponent<LoadingScene>();
		}
		if (Instance.m_isStarted)
			return;
		Instance.m_isStarted = true;
		Instance.StartCoroutine(Instance.LoadLevel());
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private IEnumerator LoadLevel()
	{
		yield return null;

		SceneManager.LoadScene(ms_AdditiveLevelName);
		yield return null;

		for (int i = 0; i < ms_AdditiveScenes.Count; i++)
		{
			SceneManager.LoadScene(ms_AdditiveScenes[i], LoadSceneMode.Additive);
			yield return null;
		}

		List<LoadingInterface> loadings = new List<LoadingInterface>(ms_LoadingInterfaces);
		for (int i = 0; i < loadings.Count; i++)
			yield return StartCoroutine(loadings[i].Loading());

		// The loaded level's scene script starts once its data is ready (a direct load starts itself).
		Scene scene = FindObjectOfType<Scene>();
		if (scene != null && !Scene.IsLoadSceneDirect)
			scene.SceneStart(null);

		ms_AdditiveScenes.Clear();
		ms_LoadingInterfaces.Clear();

		Destroy(gameObject);
		Instance = null;
		EventManager.dispatchEvent("LoadingScene end");
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
