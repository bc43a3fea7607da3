using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// The start: does Unity's part for the game scripts. It names the resources folder, makes what the
// Splash scene holds, answers LoadScene(name) with what that scene holds, and runs the frame loop
// until Ctrl-C or the frame limit given as the first argument.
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

	// Scenes whose script is not named <Name>Scene.
	static readonly Dictionary<string, Type> s_Scripts = new Dictionary<string, Type>
	{
		{ "Summon_02", typeof(GachaScene) }, { "PartyLobby", typeof(PartyRoomScene) }, { "UnitPartyRoom", typeof(UnitRoomScene) },
		{ "HelpBattleScene", typeof(HelpBattleScene) }, { "Dungeon_Pvp_Battle_01", typeof(PvpBattleScene) },
	};
	// The Lobby's NPCs under NPC_Dummy (the ones its scripts name).
	static readonly string[] s_LobbyNpcs = { "npc_susan", "npc_lux", "npc_natalie", "npc_scarlet", "npc_adeline", "npc_leata", "npc_dallis", "npc_el" };

	// A scene holds its scene script, the UI Root with its camera on the NGUI layer, the main camera,
	// and the objects its scripts find by name; they are blank, so what is looked up under them is there.
	public static void MakeScene(string name)
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject camera = new GameObject("Camera");
		camera.layer = LayerMask.NameToLayer("NGUI");
		camera.transform.parent = root.transform;
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

		MapInfo map = MapData.InfoList?.FirstOrDefault(m => m.SceneName == name || m.BattleSceneName == name);
		Type scene = s_Scripts.TryGetValue(name, out Type t) ? t : typeof(SplashScene).Assembly.GetType(name + "Scene");
		if (scene == null && map != null && map.SceneName == name)
			scene = typeof(DungeonSceneAttacher);
		if (name == "Lobby")
		{
			UnityHost.MakeBlank(new GameObject("Lobby"));
			Transform dummy = UnityHost.MakeBlank(new GameObject("NPC_Dummy")).transform;
			foreach (string npc in s_LobbyNpcs)
				((NPCSpawnArea)UnityHost.AddBlank(Child(dummy, npc), typeof(NPCSpawnArea))).m_Id = npc;
		}
		else if (scene == typeof(DungeonSceneAttacher))
		{
			Transform field = UnityHost.MakeBlank(new GameObject("Field")).transform;
			Child(field, "Map");
			Child(field, "F_Camera").AddComponent<Camera>();
			int items = map.Groups.Sum(g => g.FieldItemRewards.Count);	// the map's item dummies
			for (int i = 0; i < items; i++)
				((ItemSpawnArea)UnityHost.AddBlank(Child(field.Find("Map"), "Item_" + i), typeof(ItemSpawnArea))).m_Index = i;
		}
		else if (map != null)
			UnityHost.MakeBlank(new GameObject("Battle"));
		if ((map != null && map.SceneName == name) || scene == typeof(HelpBattleScene))	// a map's own scene (its field, or a battle-only one) or the help battle
			UnityHost.AddBlank(Child(root.transform, "BattleStart"), typeof(BattleStart));	// the battle's start toast, a panel of the scene's UI
		if (scene != null)
			UnityHost.AddBlank(new GameObject(name), scene);
		else if (map == null)
			Debug.LogError("no scene script for " + name);
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = UnityHost.MakeBlank(new GameObject(name));
		go.transform.parent = parent;
		return go;
	}
}
