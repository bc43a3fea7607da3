using System ;
using System.Collections.Generic ;

public class QuestChapterInfo : GameInfo
{
	public List<SceneInfo> Scenes = new List<SceneInfo> () ;

	/// <summary>
	/// Null when the chapter has no such scene.
	/// </summary>
	public SceneInfo GetScene ( string sceneId )
	{
		return Scenes.Find ( ( SceneInfo s ) => { return s.Id == sceneId ; } ) ;
	}
}

public class QuestChapterData : GameData_EX<QuestChapterData, QuestChapterInfo>
{
	/// <summary>
	/// The chapter holding the scene; empty when none does.
	/// </summary>
	public static string GetChapterID ( string sceneId )
	{
		QuestChapterInfo info = InfoList.Find ( ( QuestChapterInfo c ) => { return c.GetScene ( sceneId ) != null ; } ) ;
		return info == null ? string.Empty : info.Id ;
	}
}
