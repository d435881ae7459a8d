using GameData;
using UnityEngine;

/// <summary>
/// The daily tournament's top: world and friends lists, and the start of the three-round
/// challenge that Battle.OnVictory scores.
/// </summary>
public class TournamentTopScreen : BaseScreen
{
	public GameObjectPull WorldPull;
	public UIGrid WorldGrid;
	public GameObjectPull FriendsPull;
	public UIGrid FriendsGrid;

	// The first round's board; Battle sets rounds two and three itself.
	private const int FirstWidth = 3;
	private const int FirstHeight = 3;
	private const float FirstComplexity = 1f;

	private int _track;

	public override void Show()
	{
		base.Show();
		Fill();

		// A counter of 0 means no top has been received yet.
		if (Tournament.UpdateTrack == 0)
		{
			Server.GetTop();
		}
	}

	void Update()
	{
		if (_track != Tournament.UpdateTrack)
		{
			Fill();
		}
	}

	void Fill()
	{
		_track = Tournament.UpdateTrack;
		FillList(WorldPull, WorldGrid, Tournament.World);
		FillList(FriendsPull, FriendsGrid, Tournament.Friends);
	}

	void FillList(GameObjectPull pull, UIGrid grid, TournamentUser[] users)
	{
		pull.HideAll();
		for (int i = 0; i < users.Length; i++)
		{
			GameObject item = pull.Get();
			item.SetActive(true);
			// Names keep the rows in list order when the grid sorts by name.
			item.name = i.ToString("000");
			item.GetComponent<TopListItem>().SetData(users[i].Avatar.Id, users[i].Name, users[i].Score.ToString());
		}
		grid.Reposition();
	}

	/// <summary>
	/// Starts round one with fresh counters; without today's entry it goes back to the online
	/// screen.
	/// </summary>
	public void Play()
	{
		if (!Tournament.Access)
		{
			UI.ShowScreen("OnlineScreen");
			return;
		}

		Battle.ResetGameParams();
		LevelData.Selected = null;

		Tournament.ResetChalange();

		Battle.TargetWidth = FirstWidth;
		Battle.TargetHeight = FirstHeight;
		Battle.Complexity = FirstComplexity;
		Battle.IsChalange = true;
		UI.ShowScreen("GameScreen");
	}
}
