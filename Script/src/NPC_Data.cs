using System ;
using System.Collections.Generic ;

//
//	Town NPCs and what they say
//
public class NPC_Info : GameInfo
{
	public string	Name ;
	public List<string> RandomSpeech = new List<string> () ;
	public List<string> TouchSpeech = new List<string> () ;

	static string Pick ( List<string> lines )
	{
		if ( lines == null || lines.Count == 0 )
			return null ;
		return lines[UnityEngine.Random.Range ( 0, lines.Count )] ;
	}

	/// <summary>
	/// A random line of RandomSpeech; null when it has none.
	/// </summary>
	public string GetRandomStr () { return Pick ( RandomSpeech ) ; }

	/// <summary>
	/// A random line said when touched; null when it has none.
	/// </summary>
	public string GetRandomTouchStr () { return Pick ( TouchSpeech ) ; }
}

public class NPC_Data : GameData_EX<NPC_Data, NPC_Info>
{
	/// <summary>
	/// A random line of the NPC; null for an unknown NPC.
	/// </summary>
	public static string GetRandomStr ( string npcId )
	{
		NPC_Info info = GetData ( npcId ) ;
		return info == null ? null : info.GetRandomStr () ;
	}
}
