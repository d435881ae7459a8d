/*
 * Fetches all level and folder data in one request at start, with the lock screen up meanwhile,
 * then builds five stages from the folder tree. SaveData parses the data, and GetStage matches
 * each stage's LEVEL subfolders to level data by folder id. UpdateStageInfo then numbers and
 * chains the levels before saved prefs load. If CheckErrorAndDecodeData returns false, SaveData is
 * skipped and Stages keep their earlier value.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {

	public GameObject Lockscreen;

	public void Start()
	{
		StartCoroutine(LoadLevels());
	}

	IEnumerator LoadLevels()
	{
		Lockscreen.SetActive(true);
		Debug.Log("Start loading...");

		string url = HttpRequestMaster.Url;
		Dictionary<string, object> para = new Dictionary<string, object>();
		para.Add("m", "GET_BUILD_LEVELS_DATA");
		WWW www = new WWW(url, HttpRequestMaster.CreateWWWForm(para));
		yield return www;
		Hashtable json = null;
		if(HttpRequestMaster.CheckErrorAndDecodeData(www, out json))
		{			
			SaveData(json);
		}

		// The lock screen is lifted whether or not decoding succeeded.
		Lockscreen.SetActive(false);
		Debug.Log("Level loaded!");
	}


	private static void SaveData(Hashtable hash)
	{
		List<LevelData> lvls = new List<LevelData>();
		List<EditorFolder> folders = new List<EditorFolder>();

		var data = hash["levels"] as ArrayList;
		for(int i = 0; i < data.Count; i++)
		{
			lvls.Add(new LevelData(data[i] as Hashtable));
		}

		data = hash["dirs"] as ArrayList;
		for(int i = 0; i < data.Count; i++)
		{
			folders.Add(EditorFolder.Parse(data[i] as Hashtable));
		}

		GameData.Game.Stages = new List<GameData.Stage>
		{
			GetStage(folders, lvls, "Stage 1"),
			GetStage(folders, lvls, "Stage 2"),
			GetStage(folders, lvls, "Stage 3"),
			GetStage(folders, lvls, "Stage 4"),
			GetStage(folders, lvls, "Stage 5")
		}.ToArray();

		UpdateStageInfo(GameData.Game.Stages);
		// Prefs load after GlobalId is assigned, because saved progress is keyed by it.
		GameData.Game.LoadPrefs();
	}

	/// <summary>
	/// Finds levels in folders "LEVEL 01" to "LEVEL 30" under the stage folder; the level's Id
	/// becomes that folder number. A missing stage folder gives a stage with no levels.
	/// </summary>
	private static GameData.Stage GetStage(List<EditorFolder> folders, List<LevelData> levels, string stageName)
	{
		EditorFolder stage = GetFolder(folders, stageName.ToUpper());
		GameData.Stage result = new GameData.Stage();
		result.Name = stageName;
		//Собираем уровни
		List<GameData.Level> levs = new List<GameData.Level>();
		// A missing LEVEL folder is skipped, but a folder without level data stops the scan. Gaps
		// keep the folder number as Id: folders 01, 02 and 04 give Ids 1, 2 and 4.
		for(int i = 1; stage != null && i <= 30; i++)
		{
			EditorFolder lvl = GetFolder(folders, "LEVEL " + i.ToString("00"), stage.Id);
			if(lvl != null)
			{
				LevelData data = GetLevel(levels, lvl.Id);
				if(data != null)
				{
					data.Level.Id = i;
					levs.Add(data.Level);
				}
				else
				{
					break;
				}
			}
		}

		result.Levels = levs.ToArray();

		return result;
	}

	private static void UpdateStageInfo (GameData.Stage[] stages)
	{
		for (int i = 0; i < stages.Length; i++)
		{
			for (int t = 0; t < stages[i].Levels.Length; t++)
			{
				GameData.Level level = stages[i].Levels[t];
				// Combines stage index and level Id: stage index 2 with level 7 gives 2007. Ids up
				// to 30 keep these values distinct.
				level.GlobalId = i * 1000 + stages[i].Levels[t].Id;
				level.StageIndex = i;
				if (t > 0)
				{
					stages[i].Levels[t - 1].Next = stages[i].Levels[t];
				}
			}

			// Links the last level of a stage to the first level of the next, but only when both
			// adjacent stages have levels, so an empty stage breaks the chain.
			if (i > 0 && stages[i].Levels.Length != 0 && stages[i-1].Levels.Length != 0)
			{
				stages[i-1].Levels[stages[i-1].Levels.Length - 1].Next = stages[i].Levels[0];
			}
		}
	}

	private static EditorFolder GetFolder(List<EditorFolder> list, string name, int? parent = null)
	{
		for(int i = 0; i < list.Count; i++)
		{
			if(list[i].Name.ToUpper() == name)
			{
				// With a parent given, a name match under another parent is passed over and the
				// search goes on.
				if(parent != null)
				{
					if(list[i].ParentId == parent.Value)
					{
						return list[i];
					}
				}
				else
				{
					return list[i];
				}
			}
		}

		return null;
	}

	private static LevelData GetLevel(List<LevelData> list, int parent)
	{
		for(int i = 0; i < list.Count; i++)
		{
			if(list[i].Folder == parent)
			{
				return list[i];
			}
		}

		return null;
	}
}
