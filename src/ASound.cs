using UnityEngine;

/// <summary>
/// Holds the music and effect sources; settings mute them.
/// </summary>
public class ASound : MonoBehaviour
{
	public static ASound Current;

	public AudioSource MusicSource;
	public AudioSource EffectSource;

	public void Awake()
	{
		Current = this;
	}
}
