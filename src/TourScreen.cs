/*
 * Tournament lobby. Update redraws the fish balance and the price or shortfall text when fish
 * change, the winner when the tournament counter changes, and a countdown once per second.
 * OnBuyTournament opens the top if access is held. Otherwise it pays TourPrice from fish and
 * starts a tournament, or shows the not-enough-fish window.
 */
using UnityEngine;

public class TourScreen : BaseScreen {
	public const int TourPrice = 100;

	public UILabel WinnerName;
	public UITexture WinnerAvatar;	
	public UILabel TourTime;
	public UILabel NotEnoughFish;

	public UILabel CurrentFish;

	private int _lastFish;
	private int _lastTour;
	private float _lastTime;

	public override void Show ()
	{
		base.Show();
		_lastFish = -1;
		// Starting at 1 makes the first Update draw the countdown at once.
		_lastTime = 1f;
		_lastTour = -1;
		NotEnoughFish.SetActive(!GameData.Tournament.Access);

		GoogleAnalyticsV4.instance.LogScreen("Online");
	}

	public void Update()
	{
		if(_lastFish != Engine.Fish.Value)
		{
			_lastFish = Engine.Fish.Value;
			CurrentFish.text = _lastFish.ToString();

			if(TourPrice > _lastFish)
			{
				// For example, 30 fish shows a shortfall of 70.
				NotEnoughFish.text = Localization.Get("lng_tour_not_enough") + " " + (TourPrice - _lastFish) + "[F]";
			}
			else
			{
				NotEnoughFish.text = Localization.Get("lng_tour_price") + " " + TourPrice + "[F]";
			}
		}

		if(_lastTour != GameData.Tournament.UpdateTrack)
		{
			_lastTour = GameData.Tournament.UpdateTrack;
			WinnerName.text = GameData.Tournament.WinnerName;
			WinnerAvatar.mainTexture = GameData.Tournament.WinnerAvatar.Texture;
		}

		_lastTime += Time.deltaTime;
		if(_lastTime >= 1f)
		{
			// Subtracting instead of zeroing keeps the ticks on whole seconds despite uneven frame
			// times.
			_lastTime -= 1f;
			// TournamentTimeLeft is read as an end time on the Time.time clock. For example, 3725
			// s left shows 1:02:05.
			int seconds = (int)(Engine.TournamentTimeLeft - Time.time);
			int minutes = seconds / 60;
			int hours = minutes / 60;
			minutes = minutes % 60;
			seconds = seconds % 60;
			TourTime.text = string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
		}
	}

	public void OnAddFish()
	{
		// AddFish is passed as the callback to ShowVideoAds and adds 70 fish.
		Engine.ShowVideoAds(AddFish, VideoAdsEvent.Fish);
	}

	void AddFish()
	{
		Engine.Fish.Value += 70;
	}

	public void OnAcceptAds()
	{
		GoogleAnalyticsV4.instance.LogEvent("Ads", "Accept", "Fish", 0);
	}

	public void OnRejectAds()
	{
		GoogleAnalyticsV4.instance.LogEvent("Ads", "Reject", "Fish", 0);
	}

	public void OnBliz()
	{
		UI.ShowScreen("BlizStartScreen");
		GoogleAnalyticsV4.instance.LogEvent("Game", "StartBliz", string.Empty, 0);
	}

	public void OnBuyTournament()
	{
		if (GameData.Tournament.Access)
		{
			UI.ShowScreen("TournamentTopScreen");
			return;
		}

		if (Engine.Fish.Value >= TourPrice)
		{
			Engine.Fish.Value -= TourPrice;
			GameData.Tournament.StartNewTournament();
			UI.ShowScreen("TournamentTopScreen");
			GoogleAnalyticsV4.instance.LogEvent("Game", "StartNewTournament", string.Empty, 0);
		}
		else
		{
			UI.ShowWindow("NotEnoughFishWindow", false);
		}
	}
}
