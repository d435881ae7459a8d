/*
 * Shows the result of a tournament challenge. Show fills the price, avatar, time, restarts, back
 * moves and score once from GameData.Tournament. Update then redraws the place and the new-record
 * marker each time the tournament's UpdateTrack counter changes.
 */
using UnityEngine;

public class EndChalangeScreen : BaseScreen {
	public UILabel ChalangePrice;
	public GameObject NewRecord;
	public UITexture Avatar;
	public UILabel Place;
	public UILabel UserTime;
	public UILabel Restarts;
	public UILabel Backwards;
	public UILabel UserScore;

	private int _track;

	#region Overrides
	public override void Show()
	{
		base.Show();
		// Resetting to -1 makes the next Update redraw the place and the record marker, unless the
		// counter itself is -1.
		_track = -1;

		ChalangePrice.text = GameData.Tournament.Price + "[F]";
		Avatar.mainTexture = Engine.User.Avatar.Texture;
		UserTime.text = Localization.Get("lng_bliz_time") + ": " + Engine.ConvertTime(GameData.Tournament.ChalangeTime);
		Restarts.text = Localization.Get("lng_tour_restarts") + ": " + GameData.Tournament.ChalangeRestarts;
		Backwards.text = Localization.Get("lng_tour_backwards") + ": " + GameData.Tournament.ChalangeBackMoves;
		UserScore.text = GameData.Tournament.ChalangeScore.ToString();
	}

	public void Update()
	{
		if(_track != GameData.Tournament.UpdateTrack)
		{
			_track = GameData.Tournament.UpdateTrack;
			Place.text = Localization.Get("lng_tour_you") + " № " + GameData.Tournament.PlaceTostring();
			// The marker appears when the challenge score equals the stored Score, so a tie also
			// shows it.
			NewRecord.SetActive(GameData.Tournament.ChalangeScore == GameData.Tournament.Score);
		}
	}
	#endregion Overrides
}
