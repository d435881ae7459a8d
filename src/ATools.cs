using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene helpers: emptying a parent at once, and SetActive/GetActive on components and object
/// lists.
/// </summary>
public static class ATools
{
	/// <summary>
	/// Destroys the children at once, so a grid refilled in the same frame sees only the new ones.
	/// </summary>
	public static void RemoveAllChildren(Transform t)
	{
		List<GameObject> children = new List<GameObject>();
		for (int i = 0; i < t.childCount; i++)
		{
			children.Add(t.GetChild(i).gameObject);
		}
		for (int i = 0; i < children.Count; i++)
		{
			Object.DestroyImmediate(children[i]);
		}
	}

	public static void SetActive(this Component c, bool value)
	{
		c.gameObject.SetActive(value);
	}

	public static bool GetActive(this Component c)
	{
		return c.gameObject.activeSelf;
	}

	public static void SetActive(this GameObject[] objects, bool value)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].SetActive(value);
		}
	}
}
