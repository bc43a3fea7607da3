// Stand-in for the Branch SDK's BranchUniversalObject (the content a deep link carries), written from the scripts' calls.
using System.Collections.Generic;

public class BranchUniversalObject
{
	public Dictionary<string, string> metadata = new Dictionary<string, string>();
}
