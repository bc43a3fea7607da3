/*
 * Holds craftable item recipes, each with a price and a material list, plus id indexes for recipes
 * and their materials. Load clears both, runs json.FillObject<CreateItemData>(), then calls
 * PrepareData. PrepareData indexes each recipe and has the recipe index its own materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine ;

public class CreateItemMaterial
{
	public string Id ;
	public int Count ;
}

public class CreateItemInfo
{
	public string Id ;
	public string Type ;
	public int Price ;
	
	/// <summary>
	/// Only PrepareData fills this, so GetMaterial finds nothing before it runs.
	/// </summary>
	Dictionary<string, CreateItemMaterial> InfoContents =  new Dictionary<string, CreateItemMaterial> () ;
	public List<CreateItemMaterial> MaterialList = new List<CreateItemMaterial> () ;
	
	public CreateItemMaterial GetMaterial ( string id )
	{
		CreateItemMaterial ret = null ;
		InfoContents.TryGetValue ( id, out ret ) ;
		if ( ret == null ) {
			A2X.Log ( "CreateItemMaterial not found!  = " + id ) ;
		}
		
		return ret ;
	}
	
	public void PrepareData ()
	{
		for ( int i = 0 ; i < MaterialList.Count ; i++ )
		{
			// A duplicate or null material Id makes Dictionary.Add throw.
			InfoContents.Add( MaterialList[i].Id, MaterialList[i] ) ;
		}
	}
}

public class CreateItemData
{
	static Dictionary<string, CreateItemInfo> InfoContents =  new Dictionary<string, CreateItemInfo> () ;
	public static List<CreateItemInfo> CreateItemInfoLists = new List<CreateItemInfo> () ;
	
	public static void AddData ( CreateItemInfo info )
	{
		// GetData finds an added recipe only after PrepareData indexes it.
		CreateItemInfoLists.Add ( info ) ;
	}

	public static CreateItemInfo GetData ( string id )
	{
		CreateItemInfo ret = null ;

		// A null id throws from ContainsKey; a missing id is logged and returns null.
		if ( InfoContents.ContainsKey ( id ) ) {
			ret = InfoContents[id] ;
		} else {
			A2X.Log ( "CreateItemInfoLists not found!  = " + id ) ;
		}
		
		return ret ;
	}
	
	public static void PrepareData ()
	{
		for ( int i = 0 ; i < CreateItemInfoLists.Count ; i++ )
		{
			CreateItemInfoLists[i].PrepareData () ;
			InfoContents.Add ( CreateItemInfoLists[i].Id, CreateItemInfoLists[i] ) ;
		}
	}

	public static void Load ( fastJSON.JsonData json )
	{
		InfoContents.Clear () ;
		CreateItemInfoLists.Clear () ;
		
		json.FillObject<CreateItemData> () ;
		PrepareData () ;
		A2X.Log ( "[ CreateItemInfoLists ] Loaded!" ) ;
	}
}
