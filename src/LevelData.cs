/*
 * Client-side record of one editor level: server metadata such as name, ratings, folder and build
 * flag, plus the layout in a GameData.Level. Instance methods send requests tagged with an M_
 * code, mostly with the device id. Their replies pass through ProcessLoadPrefs or
 * ProcessLoadLevel, and each of these increments Change so that widgets polling the counter
 * refresh. Static members hold the loaded list, the selected level and a flag that EditorScreen
 * polls until LoadLevelsPrefs finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelData
{
    /// <summary>
    /// Request codes sent under the "m" key to tell the server which operation to run.
    /// </summary>
    public const string M_SAVE_PREFS = "M_SAVE_PREFS";
    public const string M_SAVE_LEVEL = "M_SAVE_LEVEL";
    public const string M_SAVE_COMPLEXITY = "M_SAVE_COMPLEXITY";
    public const string M_SAVE_STARS = "M_SAVE_STARS";

    public const string M_GET_PREFS = "M_GET_PREFS";
    public const string M_GET_LEVEL = "M_GET_LEVEL";
    public const string M_GET_LEVELS_PREFS = "M_GET_LEVELS_PREFS";

    public const string M_REMOVE = "M_REMOVE_LEVEL";
    public const string M_MOVE = "M_MOVE_LEVEL";
    public const string M_CLONE = "M_CLONE_LEVEL";

    /// <summary>
    /// Incremented by each processed server reply; viewers compare it with the value they last
    /// drew.
    /// </summary>
    public int Change;
    public int Id;
    public string Name;
    public string Date;
    public float YourStars;
    public float AverageStars;
    public float YourComplexity;
    public float AverageComplexity;
    /// <summary>
    /// Id of the containing editor folder, or 0 for the root.
    /// </summary>
    public int Folder;
    public bool ToBuild;

    /// <summary>
    /// Layout data; the properties below read and write it directly.
    /// </summary>
    public GameData.Level Level = new GameData.Level ();

    /// <summary>
    /// Level open in the editor viewer; starting a blitz match clears it.
    /// </summary>
    public static LevelData Selected;
    public static List<LevelData> Levels = new List<LevelData>();
    public static bool LevelsLoaded = false;

    /// <summary>
    /// Базовый конструктор.
    /// </summary>
    public LevelData()
    {
        Name = "Default name";
        Id = 0;
    }

    /// <summary>
    /// Builds a level from one server entry: preferences first, then the layout when a "data" table
    /// is present.
    /// </summary>
    public LevelData(Hashtable hash)
    {
        ProcessLoadPrefs (hash);
        if (hash.ContainsKey ("data")) {
            ProcessLoadLevel (hash["data"] as Hashtable);
        }
    }

    /// <summary>
    /// Папка в которой сейчас находиться уровень.
    /// </summary>
    public EditorFolder EditorFolder {
        get {
            if (Folder == 0) {
                return null;
            }
            for (int i = 0; i < EditorScreen.Folders.Count; i++) {
                if (EditorScreen.Folders[i].Id == Folder) {
                    return EditorScreen.Folders[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Becomes true only once ProcessLoadLevel has applied layout data.
    /// </summary>
    public bool LevelLoaded = false;

    public int Width {
        get {return Level.Width;}
        set {Level.Width = value;}
    }

    public int Height {
        get {return Level.Height;}
        set {Level.Height = value;}
    }

    public int StartBox {
        get {return Level.StartBox;}
        set {Level.StartBox = value;}
    }

    public int[] Colors {
        get {return Level.Colors;}
        set {Level.Colors = value;}
    }

    public int[] MoveBoxes {
        get {return Level.MoveBoxes;}
        set {Level.MoveBoxes = value;}
    }

    public int[] Path { 
        get {return Level.Path;}
        set {Level.Path = value;}
    }

    public int[] ReversePath {
        get {return Level.ReversePath;}
        set {Level.ReversePath = value;}
    }

    public int ReverseStartBox {
        get {return Level.ReverseStartBox;}
        set {Level.ReverseStartBox = value;}
    }

    private Hashtable GetLevel()
    {
        return Level.ToHashtable ();
    }

    private void ProcessLoadLevel(Hashtable hash)
    {
        // Null replies are ignored, so LevelLoaded stays false.
        if (hash == null) {return;}

        Level.Set(hash);

        LevelLoaded = true;
        Change++;
    }

    private void ProcessLoadPrefs(Hashtable hash)
    {
        if (hash == null) {return;}

        // A Hashtable returns null for a missing key, and each conversion is given the field's
        // current value as its fallback.
        Id = SharpExtension.ToInt(hash["id"], Id);
        Name = SharpExtension.ToStr(hash["name"], Name);
        Date = SharpExtension.ToStr(hash["date"], Date);
        YourStars = SharpExtension.ToFloat(hash["ustars"], YourStars);
        AverageStars = SharpExtension.ToFloat(hash["stars"], AverageStars);
        YourComplexity = SharpExtension.ToFloat(hash["ucomplexity"], YourComplexity);
        AverageComplexity = SharpExtension.ToFloat(hash["complexity"], AverageComplexity);
        Folder = SharpExtension.ToInt(hash["parent"], Folder);
        // The flag arrives as an integer, and only 1 counts as true, e.g. 0 or 2 give false.
        ToBuild = SharpExtension.ToInt(hash["tobuild"], ToBuild ? 1 : 0) == 1;
        Change++;
    }

    /// <summary>
    /// Загружаем только данные уровня.
    /// </summary>
    public void LoadLevel()
    {
        const string name = "LoadLevel";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_GET_LEVEL);
        hash.Add ("id", Id);
        // Sent without the device id; the reply goes to ProcessLoadLevel.
        HttpRequestMaster.Request (name, hash, ProcessLoadLevel);
    }

    /// <summary>
    /// Сохранить уровень.
    /// </summary>
    public void SaveLevel()
    {
        const string name = "SaveLevel";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_SAVE_LEVEL);
        hash.Add ("id", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        // The layout is serialized to a JSON string under "data".
        hash.Add ("data", MiniJsonExtensions.toJson(GetLevel ()));
        HttpRequestMaster.Request (name, hash, delegate(Hashtable data) {
            if (data != null) {
                Notification.Show("Сохранено!");
                // On success the reply's preferences are applied, and this level is selected and
                // reopened in the viewer.
                ProcessLoadPrefs(data);
                Selected = this;
                UI.ShowWindow ("EditorLevelViewer", false);
            }
        });
    }

    // Загрузить названия всех уровней
    public static void LoadLevelsPrefs()
    {
        // Both lists are cleared and the flag lowered before the request, so EditorScreen.Update
        // waits for the new data.
        Levels.Clear ();
        EditorScreen.Folders.Clear ();
        LevelsLoaded = false;
        const string name = "LoadLevelsPrefs";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_GET_LEVELS_PREFS);
        HttpRequestMaster.Request (name, hash, delegate(Hashtable data) {
            // Создаем уровни полученные с сервера
            ArrayList levels = data["levels"] as ArrayList;
            // The reply carries "levels" and "dirs" arrays; each level entry goes through the
            // Hashtable constructor.
            for (int i = 0; i < levels.Count; i++) {
                Levels.Add (new LevelData(levels[i] as Hashtable));
            }

            // Создаем папки полученные с сервера.
            var folders = data["dirs"] as ArrayList;
            for (int i = 0; i < folders.Count; i++) {
                // global:: is needed because this class's EditorFolder property hides the type
                // name here.
                EditorScreen.Folders.Add (global::EditorFolder.Parse(folders[i] as Hashtable));
            }

            // Set last, so EditorScreen shows the root only after both lists are filled.
            LevelsLoaded = true;
        });
    }

    // Загрузить настройки уровня
    public void LoadPrefs()
    {
        const string name = "LoadPrefs";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_GET_PREFS);
        hash.Add ("id", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        // ProcessLoadPrefs applies the reply, which bumps Change and refreshes the open viewer.
        HttpRequestMaster.Request (name, hash, ProcessLoadPrefs);
    }

    // Сохранить настройки уровня
    public void SavePrefs()
    {
        const string name = "SavePrefs";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_SAVE_PREFS);
        // For a new level Id is 0, and ProcessLoadPrefs takes over the id from the reply.
        hash.Add ("id", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        hash.Add ("name", Name);
        hash.Add ("ustars", YourStars);
        hash.Add ("ucomplexity", YourComplexity);
        hash.Add ("parent", Folder);
        hash.Add ("tobuild", ToBuild);

        HttpRequestMaster.Request (name, hash, delegate(Hashtable data) {
            Notification.Show("Сохранено!");
            ProcessLoadPrefs(data);

        });
    }

    public void CloneLevel()
    {
        const string name = "Clone";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_CLONE);
        hash.Add ("id", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        HttpRequestMaster.Request (name, hash, delegate(Hashtable data) {
            Notification.Show("Успех!");
            // The reply describes the copy, which is added to the list and appears after the
            // redraw if it lies in the current folder.
            Levels.Add (new LevelData(data));
            EditorScreen.Instance.ShowFolder (EditorScreen.CurrentFolder);
        });
    }

    public void Remove()
    {
        const string name = "Remove";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_REMOVE);
        hash.Add ("id", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        HttpRequestMaster.Request (name, hash, delegate(Hashtable obj) {
            // Unlike folder removal, the list changes only in the reply callback.
            Levels.Remove (this);
            EditorScreen.Instance.ShowFolder (EditorScreen.CurrentFolder);
        });
    }

    public void Move(int pid)
    {
        // Folder changes locally at once, and the request has no reply handler.
        Folder = pid;
        const string name = "Move";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_MOVE);
        hash.Add ("id", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        hash.Add ("pid", Folder);
        HttpRequestMaster.Request (name, hash, null);
    }
}
