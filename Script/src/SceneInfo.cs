using System ;
using System.Collections.Generic ;

//
//	A scene (group of quests) of a quest chapter
//
public class SceneInfo
{
	public string	Id ;
	public string	Name ;
}
