using UnityEngine;

/// <summary>
/// A short message label: Show puts the text up for two seconds.
/// </summary>
public class Notification : MonoBehaviour
{
	private const float Duration = 2f;

	private static Notification _instance;

	public UILabel Label;

	public void Awake()
	{
		_instance = this;
		Label.gameObject.SetActive(false);
	}

	/// <summary>
	/// The text is logged too; with no notification object in the scene it is only logged.
	/// </summary>
	public static void Show(string text)
	{
		Debug.Log("Notification: " + text);
		if (_instance == null)
		{
			return;
		}
		_instance.CancelInvoke("HideLabel");
		_instance.Label.text = text;
		_instance.Label.gameObject.SetActive(true);
		_instance.Invoke("HideLabel", Duration);
	}

	void HideLabel()
	{
		Label.gameObject.SetActive(false);
	}
}
