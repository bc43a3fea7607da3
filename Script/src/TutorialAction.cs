using System ;
using System.Collections.Generic ;
using fastJSON ;

//
//	A step of a tutorial: its type and the type's own settings
//
public class TutorialAction
{
	public string	type ;
	public JsonData	meta ;
}
