/*
 * On enable, hides its object in the full version when Disable is set, outside the full version
 * when it is not, and for a tournament winner in both cases.
 */
using UnityEngine;

public class FullController : MonoBehaviour {

	public bool DisableCollider = false;
	public bool Disable = true;

	public void OnEnable () {

		if(Disable)
		{
			if(Engine.IsFull || GameData.Tournament.IsWinner)
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			if(!Engine.IsFull || GameData.Tournament.IsWinner)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
