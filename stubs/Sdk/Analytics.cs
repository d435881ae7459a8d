// Stand-in for the analytics SDK: sessions, events and screens are logged.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	static GoogleAnalyticsV4 mInstance;

	// The scene's tracker, or one made on a new object when there is none.
	public static GoogleAnalyticsV4 instance
	{
		get
		{
			if (mInstance == null) mInstance = new GameObject("GoogleAnalyticsV4").AddComponent<GoogleAnalyticsV4>();
			return mInstance;
		}
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
	}

	public void StartSession()
	{
		Debug.Log("Analytics: session started");
	}

	public void StopSession()
	{
		Debug.Log("Analytics: session stopped");
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("Analytics: event " + eventCategory + "/" + eventAction + "/" + eventLabel + " = " + value);
	}

	public void LogScreen(string title)
	{
		Debug.Log("Analytics: screen " + title);
	}
}
