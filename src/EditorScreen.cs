/*
 * Drives the level editor's browser. It loads all levels and folders and lists the subfolders and
 * levels of one folder in a grid. It also supports sorting, creating a level and moving checked
 * levels between folders. Show asks LevelData for the full list, and Update waits for it and then
 * shows the root. Every ShowFolder rebuilds the grid and the static item lists, and the level and
 * folder code calls back into Instance to redraw after server replies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditorScreen : BaseScreen
{
    public static EditorScreen Instance;
    
    public EditorLevelItem SelectedItem;
    public EditorFolder SelectedFolder;

    public UIPanel RootPanel;
    public UIPanel ListPanel;
    public UIScrollView ListScroll;
    public UIGrid Grid;
    public GameObject LevelPrefab;
    public GameObject FolderPrefab;
    public GameObject MoveButton;
    public GameObject DefaultUI;
    public GameObject MoveUI;

    public SortToggleCtrl SortFun;
    public SortToggleCtrl SortComplexity;

    private bool _needLoad;
    private int _width;

    /// <summary>
    /// All folders received from the server, searched by id to find parents and level locations.
    /// </summary>
    public static List<EditorFolder> Folders = new List<EditorFolder> ();
    /// <summary>
    /// Items in the grid now on screen; every ShowFolder clears and refills them.
    /// </summary>
    public static List<EditorFolderItem> FolderItems = new List<EditorFolderItem>();
    public static List<EditorLevelItem> LevelItems = new List<EditorLevelItem>();

    /// <summary>
    /// Null stands for the root, whose id is 0.
    /// </summary>
    public static EditorFolder CurrentFolder;

    // Режим перемещения
    private bool _moveProcess;
    /// <summary>
    /// Levels picked for moving, kept while the user browses to the destination.
    /// </summary>
    private List<LevelData> _moveList = new List<LevelData>();

    public void Awake ()
    {
        Instance = this;
    }

    public override void Show ()
    {
        base.Show ();
        Grid.onCustomSort = OnSort;
        // Each item is the window width divided by 3.6, e.g. a 1080-pixel window gives 300.
        _width = (int)(RootPanel.GetWindowSize().x / 3.6f);

        LevelsRefresh ();
    }

    void AddLevel(LevelData lvl)
    {
        GameObject res = NGUITools.AddChild (Grid.gameObject, LevelPrefab);
        UIWidget widget = res.GetComponent<UIWidget>();
        widget.width = _width;
        EditorLevelItem item = res.GetComponent<EditorLevelItem> ();
        item.Level = lvl;
        // Names prefixed lvl_ sort after dir_ folders in the default name sort.
        res.name = "lvl_" + lvl.Name + lvl.Id;
        LevelItems.Add (item);
    }

    void AddFolder(EditorFolder folder, string setname = null)
    {
        GameObject res = NGUITools.AddChild (Grid.gameObject, FolderPrefab);
        UIWidget widget = res.GetComponent<UIWidget>();
        widget.width = _width;
        EditorFolderItem item = res.GetComponent<EditorFolderItem> ();
        item.Folder = folder;
        item.UpdateInfo (setname);
        if (setname == null) {
            res.name = "dir_" + folder.Name + folder.Id;
        } else {
            // The ".." entry gets a fixed folder name, so it sorts among the folders rather than
            // by its parent's name.
            res.name = "dir_0";
        }
        FolderItems.Add (item);
    }

    public void ShowFolder(EditorFolder folder)
    {
        ATools.RemoveAllChildren (Grid.transform);
        
        LevelItems.Clear ();
        FolderItems.Clear ();

        int folderId = folder == null ? 0 : folder.Id;

        // The scroll offset, position and any spring target are reset so the new listing starts at
        // the top instead of being pulled back to the old offset.
        ListPanel.clipOffset = new Vector2 (0, 0);
        ListPanel.transform.position = new Vector3 (0, 0, 0);
        SpringPanel spring = ListPanel.GetComponent<SpringPanel> ();
        if (spring != null) {
            spring.target = new Vector3 (0, 0, 0);
        }
        
        CurrentFolder = folder;
        if (folder != null) {
            // The back entry opens the parent; for a top-level folder Parent is null, which shows
            // the root.
            AddFolder (folder.Parent, "..");
        }

        // Отображаем папки
        for (int i = 0; i < Folders.Count; i++) {
            // Id 0 skips folders just created in the viewer whose save reply has not yet given
            // them an id.
            if (Folders[i].ParentId == folderId && Folders[i].Id != 0) {
                AddFolder(Folders[i]);
            }
        }

        // Отображаем уровни
        if (!_moveProcess) {
            // In move mode only folders are listed, as destinations.
            for (int i = 0; i < LevelData.Levels.Count; i++) {
                if (LevelData.Levels[i].Folder == folderId) {
                    AddLevel(LevelData.Levels[i]);
                }
            }
        }

        Grid.Reposition ();
    }

    public void Update()
    {
        // Runs once per LevelsRefresh, after LevelData's request has filled the lists.
        if (_needLoad && LevelData.LevelsLoaded) {
            _needLoad = false;
            ShowFolder (null);
        }
    }

    public void LevelsRefresh()
    {
        LevelData.LoadLevelsPrefs ();
        ATools.RemoveAllChildren (Grid.transform);
        _needLoad = true;
    }

    /// <summary>
    /// Создать новый вариант уровня.
    /// </summary>
    public void NewLevel(int width, int height, bool reversePlayer, string levelName)
    {
        Battle.ResetGameParams();

        // The new level gets Id 0, and ProcessLoadPrefs reads the id back from the reply to
        // SavePrefs.
        LevelData.Selected = null;
        Battle.EditorMode = true;
        Battle.NeedReverse = reversePlayer;
        Battle.TargetWidth = width;
        Battle.TargetHeight = height;
        Battle.EditorUI = true;

        LevelData.Selected = new LevelData ();
        LevelData.Selected.Folder = CurrentFolder == null ? 0 : CurrentFolder.Id;
        LevelData.Selected.Name = levelName;
        LevelData.Selected.SavePrefs ();
        UI.ShowScreen ("GameScreen");
    }

    public void StartMoveSelected()
    {
        _moveList.Clear ();
        for (int i = 0; i < LevelItems.Count; i++) {
            if (LevelItems[i].Selected.value) {
                _moveList.Add (LevelItems[i].Level);
            }
        }

        _moveProcess = true;

        // Opens the root with levels hidden, so the user can navigate to the destination folder.
        ShowFolder (null);
        MoveUI.SetActive (true);
        DefaultUI.SetActive (false);
        MoveButton.SetActive (false);
    }

    public void PastSelected()
    {
        int moveFolder = CurrentFolder == null ? 0 : CurrentFolder.Id;
        for (int i = 0; i < _moveList.Count; i++) {
            // Each level moves into the folder now shown, or 0 at the root.
            _moveList[i].Move (moveFolder);
        }
        _moveProcess = false;
        ShowFolder (null);
        MoveUI.SetActive (false);
        DefaultUI.SetActive (true);
    }

    public void CancelSelected()
    {
        _moveProcess = false;
        ShowFolder (null);
        MoveUI.SetActive (false);
        DefaultUI.SetActive (true);
    }

    public void OnSelected()
    {
        for (int i = 0; i < LevelItems.Count; i++) {
            if (LevelItems[i].Selected.value) {
                // This only ever turns the button on; StartMoveSelected hides it again.
                MoveButton.SetActive (true);
                return;
            }
        }
    }

    public void Sort()
    {
        Grid.Reposition ();
    }

    private int OnSort(Transform obj1, Transform obj2) {
        // With both sort toggles at 0, the grid is ordered by object name, which puts folders
        // before levels.
        if (SortFun.Value == 0 && SortComplexity.Value == 0) {
            return string.Compare (obj1.name, obj2.name);
        }


        EditorLevelItem item1 = obj1.GetComponent<EditorLevelItem> ();
        EditorLevelItem item2 = obj2.GetComponent<EditorLevelItem> ();

        if (item1 == null && item2 == null) {
            return string.Compare (obj1.name, obj2.name, true, System.Globalization.CultureInfo.CurrentUICulture);
        }

        // Folders have no EditorLevelItem and always come before levels.
        if (item1 == null || item2 == null) {
            return item1 == null ? -1 : 1;
        }

        // The stars toggle takes precedence; a positive value sorts ascending and a negative one
        // descending, e.g. averages 0.3 and 0.8 order as 0.8, 0.3 when negative.
        if (SortFun.Value > 0) {
            return item1.Level.AverageStars.CompareTo (item2.Level.AverageStars);
        } else if (SortFun.Value < 0) {
            return item2.Level.AverageStars.CompareTo (item1.Level.AverageStars);
        } else if (SortComplexity.Value > 0) {
            return item1.Level.AverageComplexity.CompareTo (item2.Level.AverageComplexity);
        } else if (SortComplexity.Value < 0) {
            return item2.Level.AverageComplexity.CompareTo (item1.Level.AverageComplexity);
        }

        return 0;        
    }
}
