/*
 * Keeps static handles to the NGUI root and its camera and provides the helpers that create UI
 * objects under them. ResetNGUI must run first: it finds the root and the camera, translates the
 * tree, and indexes every Panel by its type name. Each AddChild or AddChildFromRsc call
 * instantiates a prefab under the root or a given parent, strips "(Clone)" from its name,
 * re-indexes the panels and translates the new object. Atlases are cached by name, and the camera
 * helpers use the camera found by ResetNGUI.
 */
using UnityEngine;

using System.Collections.Generic;

public class NGUIScene
{	
    public static GameObject guiRoot;
    private static Camera guiCamera;

    /// <summary>
    /// The key is the panel's runtime type name, so only one panel of each type can be looked up.
    /// </summary>
    private static Dictionary<string, Panel> guiPanels = new Dictionary<string, Panel>();

    private static Dictionary<string, UIAtlas> guiAtlas = new Dictionary<string, UIAtlas>();

    public static void ResetNGUI()
    {
        // The atlas cache is emptied even when the root or camera turns out to be missing below.
        guiAtlas.Clear();

        guiRoot = GameObject.Find("UI Root");

        if (guiRoot == null)
        {
            A2X.Log("ngui root not found!!!");
            return;
        }

        // If either lookup fails, the method returns before the panels are indexed and WaitPrgs is
        // initialised.
        guiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));

        if (guiCamera == null)
        {
            A2X.Log("ngui camera not found!!!");
            return;
        }
        LocalizeManager.PrefabTranslate(guiRoot);

        // A depth of 1 makes this camera render after cameras with a lower depth.
        guiCamera.depth = 1;

        FindAllPanelInUIRoot();

        WaitPrgs.Init();

        A2X.Log("Reset NGUI ok!");
    }

    private static void FindAllPanelInUIRoot()
    {
        if (guiRoot == null)
            return;

        guiPanels.Clear();

        List<Panel> listPanel = new List<Panel>();

        findAllPanel(guiRoot, listPanel);

        Panel[] plist = listPanel.ToArray();

        for (int i = 0; i < plist.Length; i++)
        {
            System.Type panelType = plist[i].GetType();

            // When one panel type appears more than once, the first one found in depth-first order
            // is kept.
            if (!guiPanels.ContainsKey(panelType.Name))
            {
                guiPanels.Add(panelType.Name, plist[i]);
            }
        }
    }

    private static void findAllPanel(GameObject root, List<Panel> listPanel)
    {
        // The tree is walked depth-first, and each child is added before its own descendants.
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject child = root.transform.GetChild(i).gameObject;

            Panel panel = child.GetComponent<Panel>();

            // The cast uses Unity's object-to-bool conversion, which is false for null and for
            // destroyed components.
            if ((bool)panel)
            {
                listPanel.Add(panel);
            }

            findAllPanel(child, listPanel);
        }
    }

    public static GameObject AddChild(GameObject prefab, bool initTransform = true)
    {
        if (prefab == null)
        {
            A2X.LogError("prefab == null");
            return null;
        }
					
		// This lets AddChild work even if ResetNGUI has not run; if no root is found, the
		// non-initTransform path leaves the object unparented.
		if (guiRoot == null)
		{
			guiRoot = GameObject.Find("UI Root");
		}

        GameObject childObj = null;

        if (initTransform)
        {
            if (prefab != null)
            {
                // NGUITools.AddChild parents the object to the root, resets its local transform
                // and gives it the root's layer.
                childObj = NGUITools.AddChild(guiRoot, prefab);
            }
            else
            {
                A2X.LogError("prefab is null ");
            }
        }
        else
        {
            childObj = GameObject.Instantiate(prefab) as GameObject;

			if(childObj != null && guiRoot != null)
			{
				// Setting transform.parent keeps the world position, so the prefab's local values
				// are saved here and restored after reparenting.
				Vector3 pos		= childObj.transform.localPosition;
				Vector3 scale	= childObj.transform.localScale;
				Quaternion rot	= childObj.transform.localRotation;
	
				Transform tr		= childObj.transform;
				tr.parent			= guiRoot.transform;
				tr.localPosition	= pos;
				tr.localRotation	= rot;
				tr.localScale		= scale;

				childObj.layer = guiRoot.layer;
			}
        }

        if (childObj == null)
            return null;

        childObj.name = childObj.name.Replace("(Clone)", string.Empty);

        // Every successful add walks the whole UI tree again so that new panels can be found with
        // GetPanel.
        FindAllPanelInUIRoot();

        LocalizeManager.PrefabTranslate(childObj);

        return childObj;
    }

    public static GameObject AddChild(string prefabPath, bool initTransform = true)
    {
        if (ResourceDB.IsApplicationQuit)
        {
            A2X.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
            return null;
        }

        // Unlike AddChildFromRsc, this loads through ResourceDB and returns null without logging
        // if the prefab is missing.
        GameObject prefab = ResourceDB.GetResource(prefabPath);

        if (prefab == null)
            return null;

        return AddChild(prefab, initTransform);
    }

	public static GameObject AddChild(string prefabPath,Transform parent)
	{
        if (ResourceDB.IsApplicationQuit)
        {
            A2X.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
            return null;
        }

		GameObject prefab = ResourceDB.GetResource(prefabPath);
		
		if (prefab == null)
		{
			A2X.LogError("prefab == null " + prefabPath);
			return null;
		}
		
		// child initialize 
		GameObject childObj = GameObject.Instantiate(prefab) as GameObject;

        if (childObj != null)
        {
            Vector3 pos = childObj.transform.localPosition;
            Vector3 scale = childObj.transform.localScale;
            Quaternion rot = childObj.transform.localRotation;

            childObj.transform.parent = parent;
            childObj.transform.localPosition = pos;
            childObj.transform.localRotation = rot;
            childObj.transform.localScale = scale;

            // This overload always uses the NGUI layer rather than the parent's layer.
            childObj.layer = LayerMask.NameToLayer("NGUI");

            childObj.name = childObj.name.Replace("(Clone)", string.Empty);
        }

        FindAllPanelInUIRoot();

        LocalizeManager.PrefabTranslate(childObj);

		return childObj;
	}

	public static GameObject AddChildFromRsc(string prefabPath, bool initTransform = true)
	{
        if (ResourceDB.IsApplicationQuit)
        {
            A2X.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
            return null;
        }

        // A missing prefab gives null here, and the GameObject overload logs that and returns
        // null.
        GameObject prefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));

        return AddChild(prefab, initTransform);
	}

	public static GameObject AddChildFromRsc(string prefabPath,Transform parent)
	{
        if (ResourceDB.IsApplicationQuit)
        {
            A2X.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
            return null;
        }

        // This loads straight from a Resources folder, not through ResourceDB.
        GameObject prefab = (GameObject)Resources.Load(prefabPath, typeof(GameObject));

        if (prefab == null)
        {
            A2X.LogError(prefabPath + " Not Exist!!");
            return null;
        }

        if (ResourceDB.IsApplicationQuit)
        {
            A2X.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
            return null;
        }

        // child initialize 
        GameObject childObj = GameObject.Instantiate(prefab) as GameObject;

        if (childObj != null)
        {
            Vector3 pos = childObj.transform.localPosition;
            Vector3 scale = childObj.transform.localScale;
            Quaternion rot = childObj.transform.localRotation;

            childObj.transform.parent = parent;
            childObj.transform.localPosition = pos;
            childObj.transform.localRotation = rot;
            childObj.transform.localScale = scale;
            childObj.layer = LayerMask.NameToLayer("NGUI");

            childObj.name = childObj.name.Replace("(Clone)", string.Empty);
        }

        FindAllPanelInUIRoot();

        LocalizeManager.PrefabTranslate(childObj);

        return childObj;
    }

    /// <summary>
    /// These three helpers need ResetNGUI to have found the camera.
    /// </summary>
    public static void EnableGUI()
    {
        guiCamera.enabled = true;
    }

    public static void DisableGUI()
    {
        guiCamera.enabled = false;
    }

    public static void ShowGUI(bool show)
    {
        guiCamera.enabled = show;
    }

    public static bool IsTouchHoverNGUI(Vector3 touchPosition)
    {
        bool uitouchHover = false;

        // Two layer bits are combined; if the layers were 8 and 9, the mask would be 256 | 512 =
        // 768.
        LayerMask nguiLayer = (1 << LayerMask.NameToLayer("NGUI")) | (1 << LayerMask.NameToLayer("UI_UPPER"));

        RaycastHit hit;
        Camera cam = GetCamera();
        Ray ray = cam.ScreenPointToRay(touchPosition);
        // Any collider on either layer under the screen point counts as a UI hit, whatever the
        // distance.
        uitouchHover = Physics.Raycast(ray, out hit, float.MaxValue, nguiLayer);

        return uitouchHover;
    }

    public static bool IsUICameraEnabled
    {
        get
        {
            // This is true whenever the camera has a UICamera component; the camera's enabled flag
            // is not checked.
            if (guiCamera == null)
                return false;

            UICamera uiCam = guiCamera.GetComponent<UICamera>();

            if (uiCam == null)
                return false;

            return true;
        }
    }

    public static void SubscribeEvent()
    {
        if (guiCamera == null)
            return;

        UICamera uiCam = guiCamera.GetComponent<UICamera>();

        if (uiCam == null)
        {
            A2X.Log("uiCamera is null!!!");
            return;
        }

        // Subscribing and unsubscribing switch the UICamera's event type between UI_3D and
        // World_2D.
        uiCam.eventType = UICamera.EventType.UI_3D;
    }

    public static void UnsubscribeEvent()
    {
        if (guiCamera == null)
            return;

        UICamera uiCam = guiCamera.GetComponent<UICamera>();

        if (uiCam == null)
        {
            A2X.Log("uiCamera is null!!!");
            return;
        }

        uiCam.eventType = UICamera.EventType.World_2D;
    }

    public static GameObject GetUIRoot()
    {
        return guiRoot;
    }

    public static Camera GetCamera()
    {
        return guiCamera;
    }

    public static Panel GetPanel(string panelName)
    {
        Panel panel = null;
        // Returns null for a name that has not been indexed.
        guiPanels.TryGetValue(panelName, out panel);

        return panel;
    }

    public static Panel GetPanel(System.Type t)
    {
        // Only the type name is used, without its namespace, to match how FindAllPanelInUIRoot
        // stores the keys.
        return GetPanel(t.Name);
    }

    public static void RemoveAtlasRef(string atlasName)
    {
        // Removing the entry makes the next GetAtlas call search for that atlas again.
        if (guiAtlas.ContainsKey(atlasName))
        {
            guiAtlas.Remove(atlasName);
        }
    }

    public static UIAtlas GetAtlas(string atlasName)
    {
        UIAtlas ret = null;

        // 굳이 리소스를 또 찾지 말자.
        if (guiAtlas.ContainsKey(atlasName))
        {
            return guiAtlas[atlasName];
        }	

        // FindObjectsOfTypeAll also returns inactive objects and loaded assets, so an atlas can be
        // found without being in the scene.
        Object[] scripts = Resources.FindObjectsOfTypeAll(typeof(UIAtlas));

        for (int i = 0; i < scripts.Length; i++)
        {
            UIAtlas scripts_atlas = scripts[i] as UIAtlas;

            if (scripts_atlas == null || scripts_atlas.spriteMaterial == null)
                continue;

            Texture t = scripts_atlas.spriteMaterial.mainTexture;

            // Every atlas with a textured material is cached under its name while scanning, and
            // the scan stops once the requested name has been cached.
            if (t != null && !guiAtlas.ContainsKey(scripts_atlas.name))
            {
                guiAtlas.Add(scripts_atlas.name, scripts_atlas);
            }

            if (guiAtlas.ContainsKey(atlasName))
            {
                return guiAtlas[atlasName];
            }	
        }

        // If the scan does not find the atlas, it is loaded from the atlas prefab folder, and only
        // a successful load is cached.
        GameObject prefab = ResourceDB.GetResource(@"Prefabs/In_Asset/UIAtlas_Asset/" + atlasName);
		
		if (prefab != null)
		{
			ret = prefab.GetComponent<UIAtlas>();
		}
		else
		{
			A2X.LogError("Atlas prefab not found!!! = " + atlasName);
		}
		
		if (ret != null)
		{
            guiAtlas.Add(atlasName, ret);
		}
		else 
		{
			A2X.LogError("Atlas not found!!! = " + atlasName);
		}
		
		return ret;
	}

    public static GameObject AddGameObject(string name)
    {
        if (GetUIRoot() == null)
        {
            // The root is looked up again when it is missing, before the quit check below.
            ResetNGUI();
        }

        if (ResourceDB.IsApplicationQuit)
        {
            A2X.LogError("Application 종료 후 GameObject를 생성하면 안됩니다.");
            return null;
        }

        // The object initializer sets the parent before the local values, so position, rotation
        // and scale are relative to the UI root.
        return new GameObject(name)
        {
            transform = { 
                parent = GetUIRoot().transform, 
                localPosition = Vector3.zero, 
                localRotation = Quaternion.identity, 
                localScale = Vector3.one },
            layer = LayerMask.NameToLayer("NGUI")
        };
    }
}
