using System ;
using System.Collections.Generic ;

//
//	An animation event key of a skill visual: the effect prefab it spawns and where
//
public class KeyInfo
{
	public string	Key ;
	public string	Effect ;
	public string	Dummy ;
}
