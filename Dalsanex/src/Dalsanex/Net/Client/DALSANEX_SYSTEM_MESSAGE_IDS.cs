namespace Dalsanex.Net.Client
{
	/// <summary>
	/// The byte after SYSTEM_PACKET in a system message. Hello: endpoint, address, server name.
	/// Login (client): USN, token, name, device, first-login flag; (server): error code, text,
	/// first-logon flag. Logout: USN, token, name.
	/// </summary>
	public enum DALSANEX_SYSTEM_MESSAGE_IDS : byte
	{
		ID_DALSANEX_SERVER_HELLO = 6,
		ID_DALSANEX_LOGIN = 10,
		ID_DALSANEX_LOGOUT = 11,
	}
}
