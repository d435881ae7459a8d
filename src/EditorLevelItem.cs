/*
 * Grid entry for a level. It redraws its labels and icon only when the level's Change counter
 * moves, and on click it selects the level and opens its viewer.
 */
using UnityEngine;

public class EditorLevelItem : MonoBehaviour 
{
    public const string ICO_FILE = "file";
    public const string ICO_DEFAULT_FILE = "defaultfile";
    public UISprite Icon;
    public UILabel Name;
    public UILabel Stars;
    public UILabel Complexity;
    public UIToggle Selected;

    public LevelData Level;

    /// <summary>
    /// Starts at -1 so the first Update after Level is set refreshes the labels.
    /// </summary>
    private int _change = -1;

    public void Update()
    {
        if (Level != null && Level.Change != _change) {
            _change = Level.Change;
            Name.text = Level.Name.ToUpper();
            // Ratings are shown scaled by 10, as in the level viewer, and rounded, e.g. 0.7 shows
            // as "7".
            Stars.text = (10 * Level.AverageStars).ToString("0");
            Complexity.text = (10 * Level.AverageComplexity).ToString("0");
            // Levels flagged ToBuild get the default-file icon.
            Icon.spriteName = Level.ToBuild ? ICO_DEFAULT_FILE : ICO_FILE;
        }
    }

    public void OnClick()
    {
        LevelData.Selected = Level;
        UI.ShowWindow ("EditorLevelViewer", true);
    }

    public void OnSelected()
    {
        EditorScreen.Instance.OnSelected();
    }
}
