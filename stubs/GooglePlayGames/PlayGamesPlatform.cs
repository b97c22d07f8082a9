// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): plain; sign-in itself goes through the engine stand-in's Social.localUser.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform instance;

		public static bool DebugLogEnabled;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null) { instance = new PlayGamesPlatform(); }
				return instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			if (DebugLogEnabled) { Debug.Log("PlayGamesPlatform activated"); }
			return Instance;
		}

		// Ends the game's sign-in (Social.localUser no longer authenticated); the device keeps its account, so a later
		// Social.localUser.Authenticate signs in again.
		public void SignOut()
		{
			if (!Social.localUser.authenticated) { return; }
			string strAccount = Social.localUser.id;
			Social.SetAccount(null);
			Social.SetAccount(strAccount);
		}
	}
}
