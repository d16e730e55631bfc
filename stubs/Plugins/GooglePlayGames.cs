// Stand-in for the Google Play Games plug-in: it signs nobody in.
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	// Without Play Games services nobody is ever signed in.
	public enum SignInStatus { NotAuthenticated }
}

namespace GooglePlayGames
{
	/// <summary>
	/// Unlike the plug-in, Social.Active is not set here.
	/// </summary>
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;

		private static PlayGamesPlatform _instance;

		public static PlayGamesPlatform Activate()
		{
			if (_instance == null) _instance = new PlayGamesPlatform();
			if (DebugLogEnabled) Debug.Log("[PlayGamesPlatform] activated, sign-in status: " + SignInStatus.NotAuthenticated);
			return _instance;
		}
	}
}
