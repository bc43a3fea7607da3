using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Banner that passes the event banners registered under "Gacha" to the base SetData.
/// </summary>
public class GachaBanner : BannerBase
{
	public override void SetData()
	{
		List<GameBannerBase> lstBannerData = GameEventManager.GetBannerList("Gacha");

		SetData(lstBannerData);
	}
}
