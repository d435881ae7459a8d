/*
 * Talks to the leaderboard server. Each Submit or Get method builds a parameter dictionary whose
 * "m" entry names the operation, then passes it to HttpRequestMaster with a callback. UpdateTop
 * and UpdateBlitzTop turn the returned Hashtable into the GameData.Tournament and GameData.Blitz
 * tables. UpdateProgress merges level prefs and win counts back into local data. Names travel as
 * Base64 of UTF-8, and placeholder names are swapped for generated ones both before sending and
 * after receiving, except in the user's own entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Server
{
	/// <summary>
	/// Operation names sent in the "m" parameter. The blitz ones also serve as the request target.
	/// </summary>
	public const string M_SUBMIT_SCORE = "M_SUBMIT_SCORE"; 
	public const string M_GET_TOP = "M_GET_TOP"; 
	public const string M_SUBMIT_BLITZ_SCORE = "M_SUBMIT_BLITZ_SCORE"; 
	public const string M_GET_BLITZ_TOP = "M_GET_BLITZ_TOP"; 
	
	public const string M_SUBMIT_PROGRESS = "M_SUBMIT_PROGRESS"; 
	public const string M_GET_PROGRESS = "M_GET_PROGRESS"; 

	public static void SubmitScore(int score)
	{
		GameData.MarkovNameGenerator generator = GameData.MarkovNameGenerator.CreateDefault(); 
		string name = Engine.User.Name; 

		// The names Player and unknown and the empty name are not sent; a generated name goes out
		// in their place.
		if(name == "Player" || name == string.Empty || name == "unknown")
		{
			name = generator.GetNextName(); 
		}

		name = EncodeName(name); 
		
		var request = "Remove";
		var para = new Dictionary<string, object>();
		para.Add("m", M_SUBMIT_SCORE);
		para.Add("tid", GameData.Tournament.Id);
		para.Add("uid", Engine.User.UID);
		para.Add("uname", name);
		para.Add("uavatar",	Engine.User.Avatar.Id);
		para.Add("uscore",	score);
		// The friends list is sent as a single JSON-encoded string.
		para.Add("friends",	MiniJSON.jsonEncode(Engine.User.Friends));
		HttpRequestMaster.Request(request, para, UpdateTop);
	}

	public static void GetTop()
	{
		var request = "Remove";
		var para = new Dictionary<string, object>();
		para.Add("m", M_GET_TOP);
		para.Add("tid", GameData.Tournament.Id);
		para.Add("uid", Engine.User.UID);
		para.Add("friends",	MiniJSON.jsonEncode(Engine.User.Friends));
		HttpRequestMaster.Request(request, para, UpdateTop);
	}

	private static void UpdateTop(System.Collections.Hashtable data)
	{
		// "friends" is optional and becomes an empty array when absent.
		Hashtable user = data["user"] as Hashtable; 
		Hashtable winner = data["winner"] as Hashtable; 
		Hashtable[] world = data["world"].ToArrayAs<Hashtable>();
		Hashtable[] friends = null;

		if(data.ContainsKey("friends"))
			friends = data["friends"].ToArrayAs<Hashtable>();
		else
			friends = new Hashtable[0];

		GameData.MarkovNameGenerator generator = GameData.MarkovNameGenerator.CreateDefault(); 

		if(user != null)
		{
			GameData.Tournament.Score = user["uscore"].ToInt(0);
			// The place is read from the top level of the reply, not from the user entry, and
			// defaults to 1000.
			GameData.Tournament.Place = data.ToInt("uplace", 1000);
			GameData.Tournament.TournamentId = user["tid"].ToInt(0);
		}
		else
		{
			// When there is no user entry, score, place and tournament id are cleared to 0.
			GameData.Tournament.Score = 0;
			GameData.Tournament.Place = 0;
			GameData.Tournament.TournamentId = 0;
		}

		// With no winner, a random generated name and a random avatar are shown, and WinnerId is
		// left empty.
		if(winner == null)
		{
			GameData.Tournament.WinnerName = generator.GetNextName(); 
			GameData.Tournament.WinnerAvatar = GameData.Avatars.items.RandomItem<GameData.Avatar>();
			GameData.Tournament.WinnerId = string.Empty;
		}
		else
		{
			GameData.Tournament.WinnerId = winner.ToStr("uid");
		
			// When the user is the winner, the local name and avatar are shown and the tournament
			// achievement is set.
			if(GameData.Tournament.IsWinner)
			{
				GameData.Tournament.WinnerName = Engine.User.Name;
				GameData.Tournament.WinnerAvatar = Engine.User.Avatar;
				GameData.Achievements.SetProgress(GameData.AchievementType.Tournament, 1); 
			}
			else
			{
				GameData.Tournament.WinnerName = DecodeName(winner.ToStr("uname"));
				// The server's avatar id is used directly as an index into Avatars.items.
				GameData.Tournament.WinnerAvatar = GameData.Avatars.items[winner["uavatar"].ToInt(0)];

				if(GameData.Tournament.WinnerName == "Player" || GameData.Tournament.WinnerName == string.Empty || GameData.Tournament.WinnerName == "unknown")
				{
					GameData.Tournament.WinnerName = generator.GetNextName(); 
				}
			}
		}

		// Each array is rebuilt at the reply's length, so no old entries remain.
		GameData.Tournament.World = new GameData.TournamentUser[world.Length];
		for(var i = 0; i < world.Length; i++)
		{
			// A missing uname defaults to the encoded "Player". This decodes back to Player and is
			// then replaced by a generated name.
			GameData.Tournament.World[i] = new GameData.TournamentUser()
			{
				Id = world[i].ToStr("uid"),
				Name = DecodeName(world[i].ToStr("uname", EncodeName("Player"))),
				Score = world[i].ToInt("uscore", 0),
				Avatar = GameData.Avatars.items[world[i].ToInt("uavatar", 0)],
			}; 

			// The user's own entry shows the local name and avatar, and it is the only entry
			// exempt from name replacement.
			if(GameData.Tournament.World[i].Id == Engine.User.UID)
			{
				GameData.Tournament.World[i].Name = Engine.User.Name;
				GameData.Tournament.World[i].Avatar = Engine.User.Avatar;
			}

			if(GameData.Tournament.World[i].Id != Engine.User.UID)
			{
				if(GameData.Tournament.World[i].Name == "Player" || GameData.Tournament.World[i].Name == string.Empty || GameData.Tournament.World[i].Name == "unknown")
				{
					GameData.Tournament.World[i].Name = generator.GetNextName(); 
				}
			}
		}

		GameData.Tournament.Friends = new GameData.TournamentUser[friends.Length];
		for(var i = 0; i < friends.Length; i++)
		{
			// A friend without a name defaults to unknown, which is replaced the same way.
			GameData.Tournament.Friends[i] = new GameData.TournamentUser()
			{
				Id = friends[i].ToStr("uid"),
				Name = DecodeName(friends[i].ToStr("uname", EncodeName("unknown"))),
				Score = friends[i].ToInt("uscore", 0),
				Avatar = GameData.Avatars.items[friends[i].ToInt("uavatar", 0)],
			}; 

			if(GameData.Tournament.Friends[i].Id == Engine.User.UID)
			{
				GameData.Tournament.Friends[i].Name = Engine.User.Name;
				GameData.Tournament.Friends[i].Avatar = Engine.User.Avatar;
			}

			if(GameData.Tournament.Friends[i].Id != Engine.User.UID)
			{
				if(GameData.Tournament.Friends[i].Name == "Player" || GameData.Tournament.Friends[i].Name == string.Empty || GameData.Tournament.Friends[i].Name == "unknown")
				{
					GameData.Tournament.Friends[i].Name = generator.GetNextName(); 
				}
			}
		}
		
		// Incremented once, after all the tournament fields have been replaced.
		GameData.Tournament.UpdateTrack++;
	}

	public static void SubmitBlitzScore()
	{
		GameData.MarkovNameGenerator generator = GameData.MarkovNameGenerator.CreateDefault(); 
		string name = Engine.User.Name; 
		
		if(name == "Player" || name == string.Empty || name == "unknown")
		{
			name = generator.GetNextName(); 
		}
		
		name = EncodeName(name); 
		
		// Blitz calls use the operation name as the request target.
		var request = M_SUBMIT_BLITZ_SCORE;
		var para = new Dictionary<string, object>();
		para.Add("m", M_SUBMIT_BLITZ_SCORE);
		para.Add("uid", Engine.User.UID);
		para.Add("uname", name);
		para.Add("uavatar",	Engine.User.Avatar.Id);
		para.Add("uwins",	GameData.Blitz.Wins);
		para.Add("udailywins", GameData.Blitz.DailyWins);
		para.Add("uleague", GameData.Blitz.LeagueId);
		HttpRequestMaster.Request(request, para, UpdateBlitzTop);
	}
	
	public static void GetBlitzTop()
	{
		var request = M_GET_BLITZ_TOP;
		var para = new Dictionary<string, object>();
		para.Add("m", M_GET_BLITZ_TOP);
		para.Add("uid", Engine.User.UID);
		para.Add("uleague", GameData.Blitz.LeagueId);
		HttpRequestMaster.Request(request, para, UpdateBlitzTop);
	}
	
	private static void UpdateBlitzTop(System.Collections.Hashtable data)
	{
		Hashtable user = data["user"] as Hashtable; 
		Hashtable[] world = data["world"].ToArrayAs<Hashtable>();
		// The reply supplies three tables, world, daily and league, and AssignBlitzTop fills each
		// one.
		Hashtable[] daily = data["daily"].ToArrayAs<Hashtable>();
		Hashtable[] league = data["league"].ToArrayAs<Hashtable>();
		
		if(user != null)
		{
			// Places come from the reply's top level and default to 0.
			GameData.Blitz.WorldPlace = data.ToInt("world_place", 0);
			GameData.Blitz.DailyPlace = data.ToInt("daily_place", 0);
			GameData.Blitz.LeaguePlace = data.ToInt("league_place", 0);

			// First daily place completes the blitz achievement.
			if(GameData.Blitz.DailyPlace == 1)
			{
				GameData.Achievements.SetProgress(GameData.AchievementType.Blitz, 1); 
			}
		}
		else
		{
			GameData.Blitz.WorldPlace = 0;
			GameData.Blitz.DailyPlace = 0;
			GameData.Blitz.LeaguePlace = 0;
		}
		
		GameData.Blitz.World = new GameData.BlitzUser[world.Length];
		AssignBlitzTop(GameData.Blitz.World, world); 
		
		GameData.Blitz.Daily = new GameData.BlitzUser[daily.Length];
		AssignBlitzTop(GameData.Blitz.Daily, daily); 

		GameData.Blitz.League = new GameData.BlitzUser[league.Length];
		AssignBlitzTop(GameData.Blitz.League, league); 
		
		// Blitz updates advance Tournament.UpdateTrack as well.
		GameData.Tournament.UpdateTrack++;
	}
	
	/// <summary>
	/// Fills a preallocated array as long as hash, using the same name and avatar rules as
	/// UpdateTop. A missing uname decodes to Player and is replaced for everyone except the user.
	/// </summary>
	private static void AssignBlitzTop(GameData.BlitzUser[] top, Hashtable[] hash)
	{
		GameData.MarkovNameGenerator generator = GameData.MarkovNameGenerator.CreateDefault(); 
		
		for(var i = 0; i < hash.Length; i++)
		{
			top[i] = new GameData.BlitzUser()
			{
				Id = hash[i].ToStr("uid"),
				Name = DecodeName(hash[i].ToStr("uname", EncodeName("Player"))),
				Wins = hash[i].ToInt("uwins", 0),
				DailyWins = hash[i].ToInt("udailywins", 0),
				League = hash[i].ToInt("uleague", 0),
				Avatar = GameData.Avatars.items[hash[i].ToInt("uavatar", 0)],
			}; 
			
			if(top[i].Id == Engine.User.UID)
			{
				top[i].Name = Engine.User.Name;
				top[i].Avatar = Engine.User.Avatar;
			}
			
			if(top[i].Id != Engine.User.UID)
			{
				if(top[i].Name == "Player" || top[i].Name == string.Empty || top[i].Name == "unknown")
				{
					top[i].Name = generator.GetNextName(); 
				}
			}
		}
	}
	
	public static void SubmitProgress()
	{
		GameData.MarkovNameGenerator generator = GameData.MarkovNameGenerator.CreateDefault(); 
		string name = Engine.User.Name; 
		
		if(name == "Player" || name == string.Empty || name == "unknown")
		{
			name = generator.GetNextName(); 
		}
		
		name = EncodeName(name); 
		// Level prefs from GetPrefs, plus the win and loss counts, are sent as one JSON string
		// under uprogress. No callback handles the reply.
		var stages = GameData.Game.GetPrefs();
		stages.Add("wins", Engine.User.Wins);
		stages.Add("lose", Engine.User.Lose);

		var request = "Remove";
		var para = new Dictionary<string, object>();
		para.Add("m", M_SUBMIT_PROGRESS);
		para.Add("uid", Engine.User.UID);
		para.Add("uprogress", stages.toJson());
		
		HttpRequestMaster.Request(request, para, null);
	}
	
	public static void GetProgress()
	{
		var request = "Remove";
		var para = new Dictionary<string, object>();
		para.Add("m", M_GET_PROGRESS);
		para.Add("uid", Engine.User.UID);
		HttpRequestMaster.Request(request, para, UpdateProgress);
	}
	
	/// <summary>
	/// Applies prefs to each level whose GlobalId, as a string, is a key in the reply. Levels
	/// missing from the reply keep their local prefs.
	/// </summary>
	private static void UpdateProgress(Hashtable data)
	{
		if(data == null)
		{
			return; 
		}

		for(int i = 0; i < GameData.Game.Stages.Length; i++)
		{
			for(int j = 0; j < GameData.Game.Stages[i].Levels.Length; j++)
			{
				GameData.Level level = GameData.Game.Stages[i].Levels[j]; 
				
				if(data.ContainsKey(level.GlobalId.ToString()))
				{
					level.SetPrefs(data[level.GlobalId.ToString()] as Hashtable); 
				}
			}
		}

		if(data.ContainsKey("wins"))
		{
			// Max keeps the larger count, so the server copy can raise local wins or losses but
			// never lower them: local 12 and server 9 stays 12.
			Engine.User.Wins = Mathf.Max(Engine.User.Wins, data.ToInt("wins", 0));
		}

		if(data.ContainsKey("lose"))
		{
			Engine.User.Lose = Mathf.Max(Engine.User.Lose, data.ToInt("lose", 0));
		}
	}

	/// <summary>
	/// Cuts the name to 30 UTF-16 chars, then Base64-encodes its UTF-8 bytes: Ann becomes QW5u.
	/// </summary>
	private static string EncodeName(string name)
	{
		if(name.Length > 30)
		{
			name = name.Substring(0, 30); 
		}
		
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(name);
		return System.Convert.ToBase64String(bytes); 
	}

	/// <summary>
	/// Reverses EncodeName. Convert.FromBase64String throws FormatException when the text is not
	/// valid Base64.
	/// </summary>
	private static string DecodeName(string name)
	{
		byte[] bytes = System.Convert.FromBase64String(name);
		return System.Text.Encoding.UTF8.GetString(bytes);
	}
}
