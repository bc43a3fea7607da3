using System;
using System.IO;
using UnityEngine;

// The start: does Unity's part for the game scripts. It names the resources folder, makes what the
// Splash scene holds, answers LoadScene(name) with the scene script of that name, and runs the
// frame loop until Ctrl-C or the frame limit given as the first argument.
public static class Program
{
	static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		UnityHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		UnityHost.SceneLoader = MakeScene;
		UnityHost.BlankPrefabs = true;
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; Application.Quit(); };
		MakeScene("Splash");
		UnityHost.Run(frames);
	}

	// A scene holds its scene script ("Login" -> LoginScene) and the UI Root with its camera on the NGUI layer.
	public static void MakeScene(string name)
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject camera = new GameObject("Camera");
		camera.layer = LayerMask.NameToLayer("NGUI");
		camera.transform.parent = root.transform;
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		Type scene = typeof(SplashScene).Assembly.GetType(name + "Scene");
		if (scene == null)
			Debug.LogError("no scene script for " + name);
		else
			UnityHost.AddBlank(new GameObject(name), scene);
	}
}
