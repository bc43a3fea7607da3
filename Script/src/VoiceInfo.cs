using System ;
using System.Collections.Generic ;

//
//	The voice clips of one kind (Type) for a character
//
public class VoiceInfo
{
	public string	Type ;
	public List<string> Data = new List<string> () ;
}
