using UnityEngine;

/// <summary>
/// One level in the editor grid; it redraws only when the level's Change counter moves.
/// </summary>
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
    /// -1 never matches a real counter, so the first Update always draws.
    /// </summary>
    private int _change = -1;

    public void Update()
    {
        if (Level != null && Level.Change != _change) {
            _change = Level.Change;
            Name.text = Level.Name.ToUpper();
            // Ratings are shown scaled by 9 and rounded, e.g. 0.5 shows as "5" (4.5 rounds to even
            // in .NET formatting).
            Stars.text = (9 * Level.AverageStars).ToString("0");
            Complexity.text = (9 * Level.AverageComplexity).ToString("0");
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
