/*
 * Shows the world, daily or league blitz top. A tab handler stores its choice in _top and resets
 * _updateTrack, and Show opens the world tab. Update redraws the rows, the player's place and the
 * player's score whenever the tournament's UpdateTrack counter differs.
 */
using UnityEngine;

public class ProfileTopScreen : BaseScreen {
	
	public TopListItem[] TopList;
	public TopListItem UserScore;
	public UILabel UserPlace;
	public UIControlsShower Shower;
	public UIToggle StartToggle;

	private int _updateTrack;
	private int _top;

	#region Overrides
	public override void Show()
	{
		base.Show();
		StartToggle.value = true;
		OnWorld();

		// A counter of 0 means no top has been received yet, so the blitz top shown here is
		// requested.
		if(GameData.Tournament.UpdateTrack == 0)
		{
			Server.GetBlitzTop();
		}
	}
	#endregion Overrides

	public void OnLeague()
	{
		_top = 2;
		// Setting -1 forces the next Update to redraw with the newly chosen list.
		_updateTrack = -1;
		Shower.OnDisable();
		Shower.OnShow(GameData.Blitz.League.Length + 2);
	}

	public void OnDaily()
	{
		_top = 1;
		_updateTrack = -1;
		Shower.OnDisable();
		Shower.OnShow(GameData.Blitz.Daily.Length + 2);
	}

	public void OnWorld()
	{
		_top = 0;
		_updateTrack = -1;
		Shower.OnDisable();
		Shower.OnShow(GameData.Blitz.World.Length + 2);
	}

	void TopUpdate(GameData.BlitzUser[] users)
	{
		for(int i = 0; i < TopList.Length; i++)
		{
			// Rows beyond the received users are not touched, so they keep whatever an earlier tab
			// wrote into them.
			if (i < users.Length)
			{
				// Only the daily tab scores by DailyWins. The world and league tabs both show
				// total Wins.
				TopList[i].Score.text = (_top == 1 ? users[i].DailyWins : users[i].Wins).ToString();
				TopList[i].Name.text = users[i].Name;
				TopList[i].Avatar.mainTexture = users[i].Avatar.Texture;
				TopList[i].League.SetActive(true);
				TopList[i].League.spriteName = "league_" + users[i].League;
			}
		}
	}

	void Update()
	{
		if(_updateTrack != GameData.Tournament.UpdateTrack)
		{
			_updateTrack = GameData.Tournament.UpdateTrack;

			switch(_top)
			{
				case 0:
				{
					TopUpdate(GameData.Blitz.World);
					// A place of 0 shows as "-". Any other place, such as 12, shows as "12.".
					UserPlace.text = GameData.Blitz.WorldPlace != 0 ? GameData.Blitz.WorldPlace + "." : "-";
					UserScore.Score.text = GameData.Blitz.Wins.ToString();
				} break;

				case 1:
				{
					TopUpdate(GameData.Blitz.Daily);
					UserPlace.text = GameData.Blitz.DailyPlace != 0 ? GameData.Blitz.DailyPlace + "." : "-";
					UserScore.Score.text = GameData.Blitz.DailyWins.ToString();
				} break;
				
				case 2:
				{
					TopUpdate(GameData.Blitz.League);
					UserPlace.text = GameData.Blitz.LeaguePlace != 0 ? GameData.Blitz.LeaguePlace + "." : "-";
					UserScore.Score.text = GameData.Blitz.Wins.ToString();
				} break;
			}

			// The player's own row is refreshed on every redraw, whatever the tab.
			UserScore.Avatar.mainTexture = Engine.User.Avatar.Texture;
			UserScore.Name.text = Engine.User.Name;
			UserScore.League.spriteName = "league_" + GameData.Blitz.LeagueId;
		}
	}
}
