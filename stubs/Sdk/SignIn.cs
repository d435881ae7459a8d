// Stand-in for the games sign-in SDK: set-up calls only log; sign-in itself goes through the engine's Social.
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform mInstance;

		public static bool DebugLogEnabled { get; set; }

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
		{
			mInstance = new PlayGamesPlatform();
			Debug.Log("PlayGamesPlatform: initialized");
		}

		public static PlayGamesPlatform Activate()
		{
			Debug.Log("PlayGamesPlatform: activated");
			return mInstance;
		}
	}
}
