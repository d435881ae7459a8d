/*
 * Logs a Social analytics event named by tracker, then opens url.
 */
using UnityEngine;


public class OpenUrlButton : MonoBehaviour
{
	public string url;
	public string tracker;

	public void OnClick()
	{
		GoogleAnalyticsV4.instance.LogEvent("Social", tracker, string.Empty, 0);
		Application.OpenURL(url);
	}
}
