using UnityEngine;

/// <summary>
/// Shows the first n of its Controls (list rows); disabling hides them all.
/// </summary>
public class UIControlsShower : MonoBehaviour
{
	public GameObject[] Controls;

	public void OnShow(int count)
	{
		for (int i = 0; i < Controls.Length && i < count; i++)
		{
			Controls[i].SetActive(true);
		}
	}

	public void OnDisable()
	{
		Controls.SetActive(false);
	}
}
