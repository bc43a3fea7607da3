/*
 * Filters costumes for a given actor and builds their model names. GetList walks every costume and
 * drops the ones that fail, in order, the unique or shared check, the owner-id check and the
 * gender check. CostumeModelId adds a gender suffix only to costumes that have no AllyId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//
//	코스튬
//	
public class CostumeInfo : ItemBase
{	
	public string Model ;
	public string Gender ;
	public string HeroId ;
	public string AllyId ;
	public int Price ;
	public string SaleType ;
	public string SaleStart ;
	public string SaleEnd ;
	public bool IsOverDisplay ;
	
	public void PrepareData ()
	{

	}
}

public class CostumeData : GameData_EX<CostumeData, CostumeInfo>
{
	protected override void PrepareData ()
	{
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			InfoList[i].PrepareData () ;
		}
	}
	
	public static List<CostumeInfo> GetList( CActor actor, bool isUnique )
	{
		List<CostumeInfo> infoList = new List<CostumeInfo> () ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			// Unique lists keep only costumes tied to the actor's kind, by AllyId for CAlly and
			// HeroId for CHero; shared lists keep only costumes without that id. Actors of neither
			// kind pass.
			if ( isUnique == true )
			{
				if ( actor is CAlly ) {
					if ( InfoList[i].AllyId.IsNullOrEmpty () ) {
						continue ;
					}
				} else if ( actor is CHero ) {
					if ( InfoList[i].HeroId.IsNullOrEmpty () ) {
						continue ;
					}
				}
			}
			else 
			{
				if ( actor is CAlly ) {
					if ( InfoList[i].AllyId.IsNullOrEmpty () == false ) {
						continue ;
					}
				} else if ( actor is CHero ) {
					if ( InfoList[i].HeroId.IsNullOrEmpty () == false ) {
						continue ;
					}
				}
			}
			
			{
				// A tied costume must name this actor: ally A1 keeps AllyId A1 and skips A2.
				// Shared lists reach here with no id set, so nothing is skipped for them.
				if ( actor is CAlly && InfoList[i].AllyId.IsNullOrEmpty () == false && InfoList[i].AllyId != actor.Status.ID ) {
					continue ;
				} else if ( actor is CHero && InfoList[i].HeroId.IsNullOrEmpty () == false && InfoList[i].HeroId != actor.Status.HERO_ID ) {
					continue ;
				}
			}
						
			// "None" fits any gender; otherwise a hero is compared with Feature.Gender and an ally
			// with its AllyCharacterInfo.Gender.
			if ( InfoList[i].Gender != "None" )
			{
				if ( actor is CHero )
				{
					if ( InfoList[i].Gender != ( actor as CHero ).Feature.Gender ) {
						continue ;
					}
				}
				else if ( actor is CAlly )
				{
					AllyCharacterInfo aInfo = AllyCharacterData.GetData ( actor.Status.ID ) ;
					if ( InfoList[i].Gender != aInfo.Gender ) {
						continue ;
					}
				}
			}
			
			infoList.Add ( InfoList[i] ) ;
		}
		return infoList ;
	}
	
	public static string CostumeModelId ( string id , CActor target )
	{
		CostumeInfo cInfo = GetData ( id ) ;
		if ( cInfo.AllyId.IsNullOrEmpty () )
		{
			return ( cInfo.Model + target.GetGenderPostFix () ) ;
		}
		else
		{
			return cInfo.Model ;
		}
	}

	public static string CostumeModelId ( string id , string gender )
	{
		CostumeInfo cInfo = GetData ( id ) ;
		if ( cInfo.AllyId.IsNullOrEmpty () )
		{
			// Appends the lowercased first letter, so gender Male with model coat gives coat_m;
			// gender must be non-empty.
			string str = "_" + gender.ToLower()[0] ;
			return ( cInfo.Model + str ) ;
		}
		else
		{
			return cInfo.Model ;
		}
	}
}
