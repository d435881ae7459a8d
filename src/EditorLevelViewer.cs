/*
 * Window for the selected level: it shows averaged and personal ratings, size and folder path. The
 * user can edit the ratings, name and build flag, and can play, clone or delete the level. Show
 * requests the level data and preferences; their replies bump LevelData.Change. Update refreshes
 * every field whenever that counter differs from the one last shown. Editing a rating swaps the
 * load button for save, and cancelling then discards the edits by forcing another refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorLevelViewer : BaseWindow 
{
    public UILabel LevelName;
    public UILabel Stars;
    public UILabel Complexity;
    public NumberInput Ustars;
    public NumberInput Ucomplexity;
    public UILabel Size;
    public UILabel Path;
    public GameObject SaveButton;
    public UIButton LoadButton;
    public UIButton CloneButton;
    public GameObject ReversePlayer;
    public UIToggle ToBuild;

    private int _change = -1;

    public override void Show ()
    {
        base.Show ();

        // Forces the next Update to refill every field, even for a level shown before.
        _change = -1;

        LoadButton.SetActive(true);
        // Play and clone stay disabled until the level's own data has arrived.
        LoadButton.isEnabled = false;
        CloneButton.isEnabled = false;
        SaveButton.SetActive (false);
        
        Ustars.OnChange = OnUiChange;
        Ucomplexity.OnChange = OnUiChange;

        if (!LevelData.Selected.LevelLoaded) {
            LevelData.Selected.LoadLevel ();
        }

        LevelData.Selected.LoadPrefs ();
    }

    public override void Hide ()
    {
        base.Hide ();
    }

    public void Update()
    {
        if (LevelData.Selected.Change != _change) {
            // Обновить данные по уровню
            LevelName.text = LevelData.Selected.Name;
            LoadButton.isEnabled = LevelData.Selected.LevelLoaded;
            CloneButton.isEnabled = LevelData.Selected.LevelLoaded;
            
            LoadButton.SetActive(true);
            SaveButton.SetActive (false);

            // Ratings are kept as fractions and shown times ten, e.g. 0.75 shows as "7.5", while
            // the inputs take the truncated integer 7.
            Stars.text = (LevelData.Selected.AverageStars * 10).ToString ("0.0");
            Complexity.text = (LevelData.Selected.AverageComplexity * 10).ToString ("0.0");
            Ustars.Value = (int)(LevelData.Selected.YourStars * 10);
            Ustars.OnEnable();
            Ucomplexity.Value = (int)(LevelData.Selected.YourComplexity * 10);
            Ucomplexity.OnEnable();
            Size.text = "SIZE: " + LevelData.Selected.Width + " x " + LevelData.Selected.Height;

            // Строим путь до папки в которой находиться уровень
            EditorFolder folder = LevelData.Selected.EditorFolder;
            if (folder == null) {
                Path.text = "ROOT";
            } else {
                string res = string.Empty;
                // Walks up the parents and prepends each name, so a level in B under A reads "A /
                // B".
                while (folder != null) {
                    if (string.IsNullOrEmpty(res)) {
                        res = folder.Name;
                    } else {
                        res = folder.Name + " / " + res;
                    }
                    folder = folder.Parent;
                }
                Path.text = res;
            }

            ReversePlayer.SetActive(LevelData.Selected.ReverseStartBox >= 0);

            ToBuild.value = LevelData.Selected.ToBuild;

            // This is set last, so OnUiChange ignores any OnChange raised while the inputs above
            // were being filled.
            _change = LevelData.Selected.Change;
        }
    }

    public void OnUiChange()
    {
        if (_change != LevelData.Selected.Change) {
            return;
        }
        LoadButton.SetActive(false);
        SaveButton.SetActive (true);
    }

    public void OnCancel()
    {
        if (SaveButton.activeSelf) {
            // Pending edits are dropped: the next Update reloads the level's values and restores
            // the load button.
            _change = -1;
        } else {
            Hide ();
        }
    }

    public void StartLevel()
    {
        Battle.ResetGameParams();
        Battle.LoadMode = true;
        Battle.EditorUI = true;
        Battle.Level = LevelData.Selected.Level;
        UI.ShowScreen ("GameScreen");
        Hide ();
    }

    public void SavePrefs()
    {
        // The inputs hold tenths, so 7 is stored as 0.7.
        LevelData.Selected.YourStars = Ustars.Value / 10f;
        LevelData.Selected.YourComplexity = Ucomplexity.Value / 10f;
        LevelData.Selected.Name = LevelName.text;
        LevelData.Selected.ToBuild = ToBuild.value;
        LevelData.Selected.SavePrefs ();
    }

    public void CloneLevel()
    {
        LevelData.Selected.CloneLevel();
        Hide ();
    }

    public void RemoveLevel()
    {
        LevelData.Selected.Remove();
        Hide ();
    }
}
