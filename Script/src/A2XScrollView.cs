/// <summary>
/// The game's scroll view (NGUI's UIScrollView under the A2X name).
/// </summary>
public class A2XScrollView : UIScrollView
{
}
