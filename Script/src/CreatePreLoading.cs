/*
 * Preloads the prefabs used in character creation. Create builds a parent object that survives
 * scene loads and holds this component. Loading builds a name list from each class's weapon, armor
 * (both gender variants), face and hair, plus two base models. Collect then loads one name per
 * frame, keeps each loaded prefab, deactivates the parent and sets IsComplete. Progress is loaded
 * count over ObjectCount. Clear resets the shared static state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CreatePreLoading : MonoBehaviour, LoadingInterface {

	static GameObject ms_PreLoadingParent = null;
	static List<Func<float>> ms_RateFunctions = new List<Func<float>>();
	static List<GameObject> cache  = new List<GameObject>();

	#region LoadingProgress

	static int m_nLoadCount = 0;
	public static float LoadingRate
	{
		get
		{
			return (float)m_nLoadCount / (float)ObjectCount;
		}
	}

	public static bool IsComplete = false;

	#endregion

	#region Instantiate & Clear

	public static CreatePreLoading Create()
	{
		IsComplete = false;

		// parent gameobject to group gameobjects for clear
		ms_PreLoadingParent = new GameObject("PreLoading");
		// Places the group at a height of 10000.
		ms_PreLoadingParent.transform.localPosition = Vector3.up * 10000.0f;
		DontDestroyOnLoad (ms_PreLoadingParent);

		CreatePreLoading kPreLoading = ms_PreLoadingParent.AddComponent<CreatePreLoading>();

		return kPreLoading;
	}

	void Initialize()
	{
		// itemList is static and is only appended to here, so Clear must run between loads or
		// names are added again.
		ObjectCount = CalcObjectCount();		

		ms_RateFunctions.Add(
			delegate()
			{
				return GetRate_Object();
			});
	}
	public static void Clear()
	{
		ms_RateFunctions.Clear();
		itemList.Clear();
		m_nLoadCount = 0;

		if( ms_PreLoadingParent != null )
		{
			Destroy(ms_PreLoadingParent);
			ms_PreLoadingParent = null;
			cache.Clear();
		}
	}

	#endregion

	#region Object Count
	static int ObjectCount = 0;
	static int CalcObjectCount()
	{
		// Face adds only its _w variant and hair only its _m variant, while each armor adds both.
		for( int i=0; i<CreateCharData.GetList().Count; i++ ){
		
			CreateCharData.HeroInfo hInfo =  CreateCharData.GetList()[i];
			
			itemList.Add( hInfo.CreateWeaponInfo.Model );
			for(int j = 0; j < hInfo.CreateArmorInfo.Count; j++){
				ArmorInfo armor = hInfo.CreateArmorInfo[j];
				itemList.Add( armor.Model + "_w" );
				itemList.Add( armor.Model + "_m" );
			}
			itemList.Add( hInfo.Face + "_w" );	
			itemList.Add( hInfo.Hair + "_m" );	
		}
		
		itemList.Add( "Base_w" );	
		itemList.Add( "Base_m" );	
		
		return itemList.Count;
	}

	
	static List<string> itemList = new List<string>();

	#endregion

	public IEnumerator Loading() {
		Initialize();
		yield return StartCoroutine(Collect());
	}

	public float GetRate()
	{
		return LoadingRate;
	}
	public float GetRate_Object()
	{
		// Returns 0 when nothing is expected to load.
		if(ObjectCount > 0) return (float)m_nLoadCount / (float)ObjectCount;
		
		return 0.0f;
	}

	public IEnumerator Collect()
	{
		yield return StartCoroutine(CollectItem());
		ms_PreLoadingParent.SetActive( false );
		IsComplete = true;
	}

	IEnumerator CollectItem()
	{
		for( int i=0; i<itemList.Count; i++ ){

			GameObject go = ResourceDB.GetPrefab(itemList[i]);
			if( go == null ){
				// A missing prefab lowers the total instead of the count, e.g. with 10 names and 2
				// missing, both end at 8 and the rate reaches 1.0.
				ObjectCount--;
				A2X.LogError(itemList[i]);
			}
			else{
                m_nLoadCount++;
				A2X.Log(itemList[i]);
                cache.Add(go);
            }
			
			// Yields after each name, so one prefab loads per frame.
			yield return null;
		}
	}
}
