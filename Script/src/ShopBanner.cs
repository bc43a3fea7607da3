/*
 * Passes the Shop banner list to the inherited SetData overload.
 */
using System.Collections.Generic;

public class ShopBanner : BannerBase
{
	public override void SetData()
	{
		List<GameBannerBase> bannerList = GameEventManager.GetBannerList("Shop");
		SetData(bannerList);
	}
}
