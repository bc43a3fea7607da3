/*
 * Builds, for each ally described by JSON, a list of asset paths (character model, a costume entry
 * and weapon hand prefabs), and can register the instance in a shared static list. TotalUniqueList
 * merges all registered lists, skipping blanks and duplicates. TotalCachingList hands that merged
 * list to AsyncActorLoader.CachingList. Instances must be registered before either static method
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Dalsanex.Net.Constants;

/// <summary>
/// Ally loading info.
/// </summary>
public class AllyLoadingInfo : AsyncActorLoader
{
	/// <summary>
	/// The loading info.
	/// </summary>
	public fastJSON.JsonData loadingInfo;

	/// <summary>
	/// The loading state.
	/// </summary>
	public string loadingState = "ready";

	/// <summary>
	/// Asset paths filled by the constructor in insertion order; GetAssetList returns this same
	/// list object.
	/// </summary>
	private List<string> resources = new List<string>();


	/// <summary>
	/// Initializes a new instance of the <see cref="AllyLoadingInfo"/> class.
	/// </summary>
	public AllyLoadingInfo(fastJSON.JsonData _loadingInfo ,bool addList )
	{
		loadingInfo = _loadingInfo;

		string charID = _loadingInfo.GetString ("id");
		AllyCharacterInfo tableData = (AllyCharacterInfo)GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData (charID);
		resources.Add (tableData.Model);

		fastJSON.JsonData appearance = _loadingInfo.GetObject ("appearance");
		fastJSON.JsonData costume = appearance.GetObject ("costume");
		string costumeID = costume.GetString ("id");
		if (!costumeID.IsNullOrEmpty ()) {
			resources.Add (_loadingInfo.GetString(costumeID));
		}

		string weaponID = CharDefault.GetItemID (appearance, "weapon");
		WeaponInfo weaponInfo = null;
		if (!weaponID.IsNullOrEmpty ()) {
			weaponInfo =  (WeaponInfo)GameData_EX<WeaponData, WeaponInfo>.GetData(weaponID);
		} else {
			// With no weapon in the appearance, falls back to the first base equipment whose Type
			// parses to Weapon, filling its ItemInfo via PrepareData if still null.
			HeroBaseEquip equip = tableData.BaseEquipment.Find (item => item.Type.ParseEnum<ItemTypes> () == ItemTypes.Weapon);
			if (equip != null) {
				if (equip.ItemInfo == null) equip.PrepareData ();
				weaponInfo = (WeaponInfo)equip.ItemInfo;
			}
		}
		// Each hand prefab is added only when non-empty, so a weapon may contribute zero, one or
		// two paths.
		if (weaponInfo != null) {
			if(!weaponInfo.LHandPrefab.IsNullOrEmpty())
				resources.Add (weaponInfo.LHandPrefab);
			if(!weaponInfo.RHandPrefab.IsNullOrEmpty())
				resources.Add (weaponInfo.RHandPrefab);
		}



		// Only instances built with addList true are seen by TotalUniqueList.
		if (addList) {
			LoadingUserInfoList.Add (this);
		}
	}


	/// <summary>
	/// The loading user info list.
	/// </summary>
	public static List<AllyLoadingInfo> LoadingUserInfoList = new List<AllyLoadingInfo> ();

	public override List<string> GetAssetList ()
	{
		return resources;
	}
	public static List<string> TotalUniqueList(){
		List<string> resource = new List<string>();
		for (int i=0;i<LoadingUserInfoList.Count;i=i+1) {
			for (int j = 0; j < LoadingUserInfoList [i].GetAssetList ().Count; j = j + 1) {
				string assetPath = LoadingUserInfoList [i].GetAssetList () [j];
				if(assetPath.IsNullOrEmpty()) continue;
				// Keeps first-seen order; two allies sharing a model contribute it once.
				if(resource.Contains(assetPath)) continue;
				resource.Add (assetPath);
			}
		}

		A2X.LogWarning ("TotalUnique caching List : " + resource.Count);
		return resource;

	}
		
	public static IEnumerator TotalCachingList(){
		bool isLoad = false;
		List<string> resources = TotalUniqueList ();
		AsyncActorLoader.CachingList(resources,()=>{
			isLoad = true;
		}, null);
		// Yields one frame at a time until the completion callback sets isLoad; if the callback
		// never runs, the coroutine never ends.
		while (!isLoad) {
			yield return null;
		}
	}
}
