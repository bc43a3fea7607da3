using System ;
using System.Collections.Generic ;
using fastJSON ;

//
//	A running game event as the server lists it (type DailyAttend, Boost, EventAttend ...)
//
public class GameEventInfo
{
	public class Banner
	{
		public string	bg_img ;
		public string	target ;
		public bool		is_display ;
	}

	public string	id ;
	public string	type ;
	public string	status ;
	public string	start_date ;
	public string	end_date ;
	public Banner	ui_banner ;
	public Banner	ribbon_banner ;

	/// <summary>
	/// The event's own settings ("metadata"), read per type.
	/// </summary>
	public JsonData	MetaData ;

	/// <summary>
	/// Gives an event without banners empty ones, so callers may read them unchecked.
	/// </summary>
	public void Prepare ()
	{
		if ( ui_banner == null )
			ui_banner = new Banner () ;
		if ( ribbon_banner == null )
			ribbon_banner = new Banner () ;
	}
}
