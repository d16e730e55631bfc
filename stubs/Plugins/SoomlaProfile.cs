// Stand-in for the Soomla profile plug-in (social sign-in and the app store's rating page): it signs nobody in.
using UnityEngine;

namespace Soomla.Profile
{
	public static class SoomlaProfile
	{
		// No social provider is here to set up; nobody is signed in.
		public static void Initialize() {}

		public static void OpenAppRatingPage()
		{
			Debug.Log("[SoomlaProfile] app rating page: no app store here");
		}
	}
}
