/// <summary>
/// Values shared by every part of the client.
/// </summary>
public class Global
{
	/// <summary>
	/// Result code of a server reply; 0 is success.
	/// </summary>
	public enum GameResultCode
	{
		SUCCESS = 0,
	}
}
