/*
 * Grid entry for a folder: a click opens the folder in the editor screen, while holding it for
 * 0.75 seconds opens the folder viewer.
 */
using UnityEngine;

public class EditorFolderItem : MonoBehaviour 
{
    public UILabel Name;

    public EditorFolder Folder;

    public UIToggle Selected;

    private float _pressTime;

    public void UpdateInfo(string newname = null)
    {
        // An explicit name, such as the ".." parent entry, overrides the folder's own name.
        if (newname != null) {
            Name.text = newname;
            return;
        }
        if (Folder != null) {
            Name.text = Folder.Name.ToUpper();
        }
    }

    public void OnClick()
    {
        EditorScreen.Instance.ShowFolder(Folder);
    }

    public void Update()
    {
        // Zero means not pressed; clearing it first makes the viewer open only once per press.
        if (_pressTime != 0 && _pressTime + 0.75f < Time.time) {
            _pressTime = 0;
            EditorFolderViewer.ShowViewer(this);
        }
    }

    public void OnPress(bool value)
    {
        if (value) {
            _pressTime = Time.time;
        } else {
            _pressTime = 0;
        }
    }
}
