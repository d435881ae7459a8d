using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of Prefab made under this object; hidden copies are handed out again.
/// </summary>
public class GameObjectPull : MonoBehaviour
{
	public GameObject Prefab;
	public List<GameObject> Items = new List<GameObject>();

	public GameObject Get()
	{
		for (int i = 0; i < Items.Count; i++)
		{
			if (!Items[i].activeSelf)
			{
				return Items[i];
			}
		}
		GameObject item = NGUITools.AddChild(gameObject, Prefab);
		Items.Add(item);
		return item;
	}

	public void HideAll()
	{
		for (int i = 0; i < Items.Count; i++)
		{
			Items[i].SetActive(false);
		}
	}
}
