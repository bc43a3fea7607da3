// Stand-in for the OpenIAB billing plugin's Options (OnePF), written from the scripts' calls.
namespace OnePF
{
	public class Options
	{
	}
}
