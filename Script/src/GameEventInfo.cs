using System ;
using System.Collections.Generic ;
using fastJSON ;

//
//	A running game event as the server lists it (type DailyAttend, Boost, EventAttend ...): its
//	banners, and the web page (link) it may show
//
public class GameEventInfo
{
	public class Web
	{
		public bool		is_display ;
		// What the page's button opens, as JSON (target, category_id ...).
		public string	fn ;
	}

	public string	id ;
	public string	type ;
	public string	name ;
	public string	link ;
	public string	status ;
	public string	start_date ;
	public string	end_date ;
	public GameBannerBase	ui_banner ;
	public GameBannerBase	ribbon_banner ;
	public Web		web ;

	/// <summary>
	/// The event's own settings ("metadata"), read per type.
	/// </summary>
	public JsonData	MetaData ;

	/// <summary>
	/// Gives an event without banners or page empty ones, so callers may read them unchecked,
	/// and ties the banners to the event.
	/// </summary>
	public void Prepare ()
	{
		if ( ui_banner == null )
			ui_banner = new GameBannerBase () ;
		if ( ribbon_banner == null )
			ribbon_banner = new GameBannerBase () ;
		if ( web == null )
			web = new Web () ;
		ui_banner.parent = this ;
		ribbon_banner.parent = this ;
	}
}
