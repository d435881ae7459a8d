// Stand-in for the push notification SDK: keeps the app codes and logs registration.
using UnityEngine;

public class Pushwoosh : MonoBehaviour
{
	public static string APP_CODE;
	public static string GCM_PROJECT_NUMBER;

	static PushNotificationsAndroid mInstance;

	// Made on a new object the first time it is asked for.
	public static PushNotificationsAndroid Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new GameObject("Pushwoosh").AddComponent<PushNotificationsAndroid>();
				Debug.Log("Pushwoosh: registered app " + APP_CODE + ", project " + GCM_PROJECT_NUMBER);
			}
			return mInstance;
		}
	}
}

public class PushNotificationsAndroid : Pushwoosh
{
}
