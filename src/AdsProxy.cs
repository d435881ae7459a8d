/*
 * OnActiveAds sets a static flag, shared by all instances, to false.
 */
using UnityEngine;

public class AdsProxy : MonoBehaviour
{
	private static bool earn = false;
	
	public void OnActiveAds()
	{
		earn = false;
	}
	
	public void OnEnable()
	{
	}
	
	public void OnDisable()
	{
	}
}
