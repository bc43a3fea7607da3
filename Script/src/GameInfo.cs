//
//	기본적인 데이터 구조
//

public class GameInfo
{
	/// <summary>
	/// Id is the string lookup key; PK is a separate integer key.
	/// </summary>
	public string Id ;
	public int PK ;
}
