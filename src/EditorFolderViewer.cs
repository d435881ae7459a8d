/*
 * Window for naming, creating or deleting an editor folder. ShowViewer points the window at an
 * existing folder item after it opens. A plain Show clears that target, so SaveFolder then creates
 * a new folder under the current one.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorFolderViewer : BaseWindow 
{
    public UILabel FolderName;
    public GameObject DeleteButton;

    public EditorFolder Folder;
    public EditorFolderItem FolderItem;

    public static void ShowViewer(EditorFolderItem folderItem)
    {
        if (folderItem == null || folderItem.Folder == null) {return;}

        EditorFolderViewer viewer = UI.ShowWindow ("EditorFolderViewer", true) as EditorFolderViewer;
        viewer.Folder = folderItem.Folder;
        viewer.FolderName.text = folderItem.Folder.Name;
        // A folder whose Id is still 0 cannot be deleted from here.
        viewer.DeleteButton.SetActive(folderItem.Folder.Id != 0);
        viewer.FolderItem = folderItem;
    }

    public override void Show ()
    {
        base.Show ();
        Folder = null;
        FolderItem = null;
        DeleteButton.SetActive(false);
    }

    public void SaveFolder()
    {
        if (Folder == null) {
            Folder = new EditorFolder ();
            Folder.ParentId = EditorScreen.CurrentFolder == null ? 0 : EditorScreen.CurrentFolder.Id;
            // The folder joins the shared list at once with Id 0, and EditorScreen hides it until
            // the Save reply assigns an id.
            EditorScreen.Folders.Add(Folder);
        }
        Folder.Name = FolderName.text;
        Folder.Save();
        if (FolderItem != null) {
            FolderItem.Name.text = FolderName.text;
        }
        Hide();
    }

    public void DeleteFolder()
    {
        Folder.Remove();
        Hide();
    }
}
