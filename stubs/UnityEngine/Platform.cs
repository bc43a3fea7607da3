// Stand-in for Unity's platform bridges (UnityEngine): Social, Android Java calls, NavMesh, Handheld; nothing outside.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; set; } = new LocalUser();
	}

	// No Java VM: the calls are logged and answer nothing.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJava " + methodName); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
	// Signs in at once with the id and name set on it.
	public class LocalUser : ILocalUser
	{
		public string id { get; set; } = "local-user";
		public string userName { get; set; } = "LocalUser";
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
	}
}

namespace UnityEngine
{
	// No baked mesh: the ground is taken as flat and open, so a point samples to itself and a path is a straight line.
	public static class NavMesh
	{
		public const int AllAreas = -1;
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, hit = true, mask = areaMask };
			return true;
		}
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public int mask { get; set; }
		public bool hit { get; set; }
	}
	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}
}
