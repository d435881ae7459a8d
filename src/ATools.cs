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
		for (int i = t.childCount - 1; i >= 0; i--)
		{
			Object.DestroyImmediate(t.GetChild(i).gameObject);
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
