/*
 * Init loads the sound, music and ads toggles from PlayerPrefs. Any change saves all three and
 * mutes the music and effect sources to match. Analytics logs a music change only when the value
 * actually flips, tracked by _lastMusic.
 */
using UnityEngine;

public class SettingsScreen : BaseScreen {
	public UIToggle Sound;
	public UIToggle Music;
	public UIToggle Ads;

	private bool _lastMusic;

	#region Overrides
	public override void Init()
	{
		base.Init();
        Sound.value = PlayerPrefs.GetInt("sound", 1) == 1;

		_lastMusic = PlayerPrefs.GetInt("music", 1) == 1; 
		Music.value = _lastMusic;

		if(!Engine.IsFull)
		{
			Ads.value = PlayerPrefs.GetInt("ads", 1) == 1;
		}
		else
		{
			// In the full version the ads toggle is forced on and its collider disabled, so it
			// cannot be changed.
			Ads.value = true;
			Ads.GetComponent<Collider>().enabled = false;
		}

		ApplySettings();
	}
	#endregion Overrides

	#region OnChange
	public void OnValueUpdate()
	{
		if(_lastMusic != Music.value)
		{
			_lastMusic = Music.value;
			GoogleAnalyticsV4.instance.LogEvent("Settings", "Music", _lastMusic ? "On" : "Off", 1);
		}

		PlayerPrefs.SetInt("sound", Sound.value ? 1 : 0);
		PlayerPrefs.SetInt("music", Music.value ? 1 : 0);
		PlayerPrefs.SetInt("ads", Ads.value ? 1 : 0);
		PlayerPrefs.Save();

		ApplySettings();
	}
	#endregion OnChange

	void ApplySettings()
	{
		ASound.Current.MusicSource.mute = !Music.value;
		ASound.Current.EffectSource.mute = !Sound.value;
	}

	public void OnShowAdPopup()
	{
		UI.ShowWindow("FullProposelWindow", false);
		GoogleAnalyticsV4.instance.LogEvent("Ads", "NoAds", "Show", 1);
	}
}
