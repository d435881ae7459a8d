using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameData
{
	/// <summary>
	/// The catalogue's stages and the player's progress on them, saved as JSON under "progress"
	/// keyed by Level.GlobalId (the shape Server.SubmitProgress sends).
	/// </summary>
	public static class Game
	{
		public const string PrefsKey = "progress";

		public static Stage[] Stages = new Stage[0];

		public static int Stars
		{
			get
			{
				int stars = 0;
				foreach(Level level in AllLevels())
				{
					if(level.Star)
					{
						stars++;
					}
				}
				return stars;
			}
		}

		/// <summary>
		/// Progress of every level that has been won, keyed by GlobalId string.
		/// </summary>
		public static Hashtable GetPrefs()
		{
			Hashtable data = new Hashtable();
			foreach(Level level in AllLevels())
			{
				if(level.Steps > 0)
				{
					data[level.GlobalId.ToString()] = level.GetPrefs();
				}
			}
			return data;
		}

		public static void LoadPrefs()
		{
			Hashtable data = ReadSaved();
			foreach(Level level in AllLevels())
			{
				level.SetPrefs(data[level.GlobalId.ToString()] as Hashtable);
			}
		}

		/// <summary>
		/// Entries of levels not in the current catalogue are kept.
		/// </summary>
		public static void SavePrefs()
		{
			Hashtable data = ReadSaved();
			foreach(DictionaryEntry entry in GetPrefs())
			{
				data[entry.Key] = entry.Value;
			}
			PlayerPrefs.SetString(PrefsKey, data.toJson());
			PlayerPrefs.Save();
		}

		private static IEnumerable<Level> AllLevels()
		{
			for(int i = 0; i < Stages.Length; i++)
			{
				for(int j = 0; j < Stages[i].Levels.Length; j++)
				{
					yield return Stages[i].Levels[j];
				}
			}
		}

		private static Hashtable ReadSaved()
		{
			Hashtable data = null;
			if(PlayerPrefs.HasKey(PrefsKey))
			{
				data = MiniJSON.jsonDecode(PlayerPrefs.GetString(PrefsKey)) as Hashtable;
			}
			return data ?? new Hashtable();
		}
	}
}
