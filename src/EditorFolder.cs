/*
 * Holds one level-editor folder, parsed from the server list and kept in EditorScreen.Folders. It
 * sends save and delete requests for that folder, keyed by device id. Parent resolves ParentId
 * against the shared list. Replies to Save are copied back in UpdateFolder before the current
 * folder view is redrawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditorFolder
{
    public const string M_SAVE = "M_FOLDER_SAVE";
    public const string M_DELETE = "M_FOLDER_DELETE";

    public int Id;
    public string Name;
    public int ParentId;
    public LevelData[] Levels;
    public EditorFolder Folders;

    public EditorFolder Parent {
        get {
            // ParentId 0 marks a root-level folder; a parent id missing from the list also yields
            // null.
            if (ParentId == 0) {
                return null;
            }
            for (int i = 0; i < EditorScreen.Folders.Count; i++) {
                if (EditorScreen.Folders[i].Id == ParentId) {
                    return EditorScreen.Folders[i];
                }
            }
            return null;
        }
    }

    public static EditorFolder Parse(Hashtable hash)
    {
        return new EditorFolder () {
            Id = hash.ToInt("id", 0),
            ParentId = hash.ToInt("parent", 0),
            Name = hash.ToStr("name", string.Empty),
        };
    }

    public void Save()
    {
        const string name = "SaveFolder";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_SAVE);
        hash.Add ("fid", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        hash.Add ("name", Name);
        hash.Add ("pid", ParentId);
        // A new folder has Id 0 until UpdateFolder copies in the fid from the reply.
        HttpRequestMaster.Request (name, hash, UpdateFolder);
    }

    public void Remove()
    {
        const string name = "RemoveFolder";
        Dictionary<string, object> hash = new Dictionary<string, object>();
        hash.Add ("m", M_DELETE);
        hash.Add ("fid", Id);
        hash.Add ("device", SystemInfo.deviceUniqueIdentifier);
        HttpRequestMaster.Request (name, hash, null);
        // Local removal and the redraw happen at once, without waiting for the server reply.
        EditorScreen.Folders.Remove (this);
        EditorScreen.Instance.ShowFolder (EditorScreen.CurrentFolder);
    }

    private void UpdateFolder(Hashtable hash)
    {
        // A failed request leaves the folder unchanged.
        if (hash == null) {return;}

        Id = hash.ToInt ("fid", Id);
        Name = hash.ToStr ("name", Name);
        ParentId = hash.ToInt ("parent", ParentId);

        EditorScreen.Instance.ShowFolder (EditorScreen.CurrentFolder);
    }
}
