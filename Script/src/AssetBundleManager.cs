using System;
using System.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleContainer
{
	#region field(C#, Unity Property field parameter)
	private AssetBundle thisAssetBundle;
	private string bundleName;
	private Dictionary<string, UnityEngine.Object> cachedObjects = new Dictionary<string, UnityEngine.Object>();
	#endregion

	#region method
	public AssetBundle ThisAssetBundle
	{
		get
		{
			return thisAssetBundle;
		}
		set
		{
			thisAssetBundle = value;
		}
	}

	public string BundleName
	{
		get
		{
			return bundleName;
		}
		set
		{
			bundleName = value;
		}
	}

	public Dictionary<string, UnityEngine.Object> BundleObjects
	{
		get
		{
			return cachedObjects;
		}
	}
	
	public void AddObject(string assetName, UnityEngine.Object go)
	{
		cachedObjects.Add(assetName, go);
	}
	public UnityEngine.Object GetObject(string assetName)
	{
		UnityEngine.Object goCache = null;
		cachedObjects.TryGetValue(assetName, out goCache);
		return goCache;
	}
	public void ClearCache()
	{
		cachedObjects.Clear();
	}
	#endregion
}
public class AssetBundleManager : MonoSingleton<AssetBundleManager>
{

	#region static field(C#, Unity Property field parameter)

    public static int BundleNumber = 0;
    public static BundleControls bundleControls;

	// logic member
	private Dictionary<string, AssetBundleContainer> assetBundles = new Dictionary<string, AssetBundleContainer>();
	private Dictionary<string, AssetBundleContainer> findPrefabAssetBundleNames = new Dictionary<string, AssetBundleContainer>();

    public static string PatchURL = null;
    
    #endregion
    void Start()
	{
		gameObject.hideFlags = HideFlags.HideInHierarchy;
	}


	public static void InitBundleURL()
	{
        PatchURL = GameSetting.ConnectPatchURL;
    }
	
	public void AddBundle(string bundleName, AssetBundle assetBundle)
	{
		// logic member
		AssetBundleContainer cont = new AssetBundleContainer();
		cont.ThisAssetBundle = assetBundle;
		cont.BundleName = bundleName;

		string[] assetNames = assetBundle.GetAllAssetNames();
		for (int i = 0; i < assetNames.Length; ++i)
		{
			string name = assetNames[i];
			assetNames[i] = assetNames[i].Substring(assetNames[i].LastIndexOf("/") + 1).ToLower();
			assetNames[i] = assetNames[i].Substring(0, assetNames[i].LastIndexOf("."));

			if (findPrefabAssetBundleNames.ContainsKey(assetNames[i]) && findPrefabAssetBundleNames[assetNames[i]].BundleName != bundleName)
			{
				string fieName = name.Substring(name.LastIndexOf(".") + 1).ToLower();
				A2X.LogError("already contain asset: " + assetNames[i] + " in " + bundleName + "  " + fieName);
				if (fieName == "prefab")
				{
					A2X.LogError("already contain asset: " + assetNames[i] + " in " + findPrefabAssetBundleNames[assetNames[i]].BundleName);
				}
			}
			else
			{
				findPrefabAssetBundleNames[assetNames[i]] = cont;
			}
		}
		
		if (!assetBundles.ContainsKey(bundleName))
		{
			A2X.Log("AddBundle : " + bundleName);
			assetBundles.Add(bundleName, cont);
		}
		else
		{
			A2X.Log("AddBundle update : " + bundleName);
			assetBundles[bundleName] = cont;
		}
   }


    public bool IsContains( string bundleName )
	{
		return assetBundles.ContainsKey(bundleName);
	}

	public AssetBundleContainer GetAssetBundle(string bundleName)
	{
		AssetBundleContainer bundle = null;
		assetBundles.TryGetValue(bundleName, out bundle);
		return bundle;
	}

	public T GetAssetData<T>(string assetName, string bundleName, bool cache) where T : UnityEngine.Object
	{
		T assetData = null;
		AssetBundleContainer assetBundle = GetAssetBundle(bundleName);
		if (assetBundle != null)
		{
			assetName = assetName.Split('.')[0];

			assetData = assetBundle.GetObject(assetName) as T;
			if (assetData == null)
			{
				A2X.Log("load : " + assetName);

				assetData = assetBundle.ThisAssetBundle.LoadAsset<T>(assetName);
				
				if (cache && assetData != null && assetBundle.GetObject(assetName) == null)
				{
					assetBundle.AddObject(assetName, assetData);
				}
			}
			if (assetData == null)
			{
				A2X.Log("load failed! asset : " + assetName);
			}
		}
		else
		{
			A2X.Log("not found assetBundle! : " + bundleName);
		}
		return assetData;
	}

	public T GetAssetData<T>(string assetName, bool cache = true) where T : UnityEngine.Object
	{
		T assetData = null;
		
		AssetBundleContainer assetBundle  = GetAssetContainer(assetName);

		if (assetBundle != null)
		{
			assetData = assetBundle.GetObject(assetName) as T; 
			if (assetData == null)
			{
				A2X.Log("load : " + assetName);
				assetData = assetBundle.ThisAssetBundle.LoadAsset<T>(assetName);
				if (cache && assetData != null && assetBundle.GetObject(assetName) == null)
				{
					assetBundle.AddObject(assetName, assetData);
				}
			}
		}
		if (assetData == null)
		{
			A2X.LogError("Asset 없다~ : " + assetName);
		}
		return assetData;
	}

	/// <summary>
	/// 씬 체인지시 에셋번들에 캐쉬된 에셋을 전부 날린다.
	/// </summary>
	public void ClearCache()
	{
		foreach (var subBundle in assetBundles.Values)
		{
			subBundle.ClearCache();
		}
	}

	public AssetBundleContainer GetAssetContainer(string assetName)
	{
		AssetBundleContainer assetBundle = null;
		findPrefabAssetBundleNames.TryGetValue(assetName.ToLower(), out assetBundle);
		if(assetBundle == null)
		{
			A2X.LogError("can't find AssetBundleContainer : " + assetName);

			foreach(var item in assetBundles.Values)
			{
				AssetBundle bundle = item.ThisAssetBundle;
				if (bundle.Contains(assetName))
				{
					assetBundle = item;
					break;
				}
			}
		}

		if (assetBundle == null)
		{
			A2X.LogError("cont == null " + assetName);
		}
		return assetBundle;
	}

	public void GetAssetDataAsync<T>(string assetName, Action<T> onLoad, bool cache) where T : UnityEngine.Object
	{
		T assetData = null;
		AssetBundleContainer assetBundle = GetAssetContainer(assetName);
		if (assetBundle != null)
		{
			assetData = assetBundle.GetObject(assetName) as T;
			if (assetData == null)
			{
				StartCoroutine(eLoadAsync(assetBundle, assetName, onLoad, cache));
			}
			else
			{
				onLoad(assetData);
			}
		} 
		else
		{
			onLoad(null);
		}
	}

	private IEnumerator eLoadAsync<T>(AssetBundleContainer cont, string assetName, Action<T> onLoad, bool cache) where T : UnityEngine.Object
	{
		AssetBundleRequest req = cont.ThisAssetBundle.LoadAssetAsync<T>(assetName);
		yield return req;

		T obj = req.asset as T;
		if (obj == null)
		{
			A2X.LogError("eLoadAsync Asset 없다~ : " + assetName);
			onLoad(obj);
			yield break;
		}

		if (cont.GetObject(assetName) == null && cache)
		{
			cont.AddObject(assetName, obj);
		}
		onLoad(obj);
	}

	public static void RefreshShader(GameObject go)
	{
		if (go == null) return;
		
		Renderer[] rends = go.GetComponentsInChildren<Renderer>(true);
		
        for (int i = 0; i < rends.Length; ++i)
		{
			Material[] mats = rends[i].sharedMaterials;
            for (int j = 0; j < mats.Length; ++j)
			{
                if (mats[j] != null && mats[j].shader != null)
				{
                    string name = mats[j].shader.name;
					Shader shader = Shader.Find(name);
					if (shader != null)
					{
                        rends[i].sharedMaterials[j].shader = shader;
					}
					else
					{
						A2X.LogWarning("shader not found!!! - " + name);
					}
				}
			}
		}
		
	}

    public bool IsPreLoadingPrefab(string prefabName)
    {
        foreach (var item in assetBundles.Values)
        {
            AssetBundle bundle = item.ThisAssetBundle;
            if (bundle.Contains(prefabName))
            {
                return item.BundleObjects.ContainsKey(prefabName);
            }
        }
        return false;
    }

    public void Clear()
    {
        foreach (var item in assetBundles.Values)
        {
            item.ThisAssetBundle.Unload(true);
        }

        assetBundles.Clear();
        findPrefabAssetBundleNames.Clear();
        bundleControls = null;

    }

}
