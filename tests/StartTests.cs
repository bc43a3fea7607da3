using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class StartTests
	{
		readonly GameHost m_Host;
		public StartTests(GameHost host) { m_Host = host; }

		[Fact]
		public void SplashLoadsSettingsAndGoesToLogin()
		{
			UnityHost.SceneLoader = Program.MakeScene;
			UnityHost.LoadScene("Splash");
			m_Host.Until(() => SceneManager.GetActiveScene().name == "Login", "the Login scene");
			Assert.Equal("http://127.0.0.1:18080/", GameSetting.WebSite);	// read from the ConnectURL resource
			Assert.NotNull(LoginScene.Instance);
		}
	}
}
