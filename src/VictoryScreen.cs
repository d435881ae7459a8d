using UnityEngine;

/// <summary>
/// Shown (scene object "Victory") after a catalogue level is won: this run's steps against the
/// target, the star, and the way on to the next level.
/// </summary>
public class VictoryScreen : BaseScreen
{
	public UILabel Steps;
	public UILabel TargetSteps;
	public GameObject Star;

	public override void Show()
	{
		base.Show();
		int steps = Battle.Instance.Player.Step;
		int target = Battle.Instance.TargetStep;
		Steps.text = steps.ToString();
		TargetSteps.text = target.ToString();
		Star.SetActive(steps <= target);
	}

	/// <summary>
	/// Plays the next level of the same stage the way a level tile does; after a stage's last
	/// level it goes to the stage map.
	/// </summary>
	public void Next()
	{
		GameData.Level level = Battle.Level;
		GameData.Level next = level == null ? null : level.Next;
		if (next == null || next.StageIndex != level.StageIndex)
		{
			ToStages();
			return;
		}

		Battle.ResetGameParams();
		LevelData.Selected = null;
		Battle.Level = next;
		Battle.LoadMode = true;
		GoogleAnalyticsV4.instance.LogEvent("Level", "Start", "Level " + next.GlobalId, 1);
		UI.ShowScreen("GameScreen");
	}

	public void ToStages()
	{
		UI.ShowScreen("StageScreen");
	}
}
