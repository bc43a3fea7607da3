/// <summary>
/// A banner of a game event: its picture (bg_img, a URL saved locally once downloaded), where it
/// shows (target) and whether it shows; parent is the event it belongs to.
/// </summary>
public class GameBannerBase
{
	public string bg_img;
	public string target;
	public bool is_display;
	public GameEventInfo parent;
}
