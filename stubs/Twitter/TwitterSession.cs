// Stand-in for the Twitter Kit SDK's TwitterSession: the signed-in user.
namespace TwitterKit.Unity
{
	public class TwitterSession
	{
		public readonly string id;
		public readonly string userName;

		public TwitterSession(string id, string userName)
		{
			this.id = id;
			this.userName = userName;
		}
	}
}
