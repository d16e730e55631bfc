// Stand-in for the Unity engine: Social (UnityEngine.SocialPlatforms). Sign-in is not rebuilt: nobody is signed in,
// authentication answers false and reports answer false. Also the empty UnityEngine.UI namespace the scripts name.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		void ReportProgress(Action<bool> pCallback);
	}

	public interface IAchievementDescription
	{
		string id { get; }
		string title { get; }
		string unachievedDescription { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> pCallback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		private class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			/// <summary>
			/// Unity's local platform answers true here; this stub always answers false.
			/// </summary>
			public void Authenticate(Action<bool> pCallback) { pCallback(false); }
		}

		private class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100; } }
			public void ReportProgress(Action<bool> pCallback) { pCallback(false); }
		}

		public static ILocalUser localUser { get; } = new LocalUser();
		public static IAchievement CreateAchievement() { return new Achievement(); }
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> pCallback) { pCallback(new IAchievementDescription[0]); }
		public static void LoadAchievements(Action<IAchievement[]> pCallback) { pCallback(new IAchievement[0]); }
	}
}

namespace UnityEngine.UI
{
	/// <summary>The scripts name this namespace; nothing of it is called.</summary>
	internal static class Namespace { }
}
