/// <summary>
/// The lobby's ribbon banners.
/// </summary>
public class LobbyBanner : BannerBase
{
	public override void SetData()
	{
		SetData(GameEventManager.GetLobbyBannerList());
	}
}
