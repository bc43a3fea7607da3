// Stand-in for the Facebook SDK's ILoginResult (Facebook.Unity), written from the scripts' calls.
namespace Facebook.Unity
{
	public interface ILoginResult
	{
		AccessToken AccessToken { get; }
		string Error { get; }
		bool Cancelled { get; }
	}
}
