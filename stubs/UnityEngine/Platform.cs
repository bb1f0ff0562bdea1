// Stand-in for the game engine (UnityEngine): the Android bridge and the platform's social service.
// Nothing reaches a device or a store: the bridge writes each call to stderr, and the player is never
// signed in, so reports answer false and the service's screens only write a line.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class AndroidJavaClass
	{
		string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public void CallStatic(string method, params object[] args)
		{
			Console.Error.WriteLine("AndroidJavaClass " + className + "." + method + "(" + string.Join(", ", args) + ")");
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { Console.Error.WriteLine("AndroidJNI.AttachCurrentThread"); return 0; }
	}

	public static class Social
	{
		class User : ILocalUser
		{
			public void Authenticate(Action<bool> callback) { callback(false); }
		}
		static User user = new User();
		public static ILocalUser localUser { get { return user; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
		public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
		public static void ShowAchievementsUI() { Console.Out.WriteLine("Social: achievements (not signed in)"); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}
