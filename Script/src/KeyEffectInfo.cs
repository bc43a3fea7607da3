using System ;
using System.Collections.Generic ;

//
//	A key of a skill visual as the visual tables list it
//
public class KeyEffectInfo : KeyInfo
{
}
