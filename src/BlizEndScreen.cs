/*
 * Ends a blitz round against a simulated rival. The player's score comes from the battle's moves,
 * time, restarts and back steps, and the rival's score comes from randomized copies of the same
 * figures. The higher score wins, the winner gets 20 fish and the loser gets 10. A player win also
 * adds a win, reports the score and submits progress, while a loss counts a loss and fails the
 * blitz achievement. The user is saved at the end.
 */
using UnityEngine;

public class BlizEndScreen : BaseScreen
{
	/// <summary>
	/// Rival avatar index and name, which Show reads.
	/// </summary>
	public static int EAvatar;
	public static string EName;

	public UITexture	WinnerAvatar;
	public UILabel		WinnerName; 

	public UITexture	P1Avatar;
	public UILabel		P1Name;
	public UILabel		P1Time;
	public UILabel		P1Moves;
	public UILabel		P1Score;
	public UILabel		P1Price;

	public UITexture	P2Avatar;
	public UILabel		P2Name;
	public UILabel		P2Time;
	public UILabel		P2Moves;
	public UILabel		P2Score;
	public UILabel		P2Price;

	public GameObject	Loading;

	public override void Show()
	{
		base.Show();

		P1Name.text = Engine.User.Name; 
		P1Avatar.mainTexture = Engine.User.Avatar.Texture; 
		
		P2Avatar.mainTexture = Engine.GetIco(EAvatar); 
		P2Name.text = EName; 

		// Elapsed time in hundredths of a second: 25 s gives 2500.
		int pTime = (int)((Time.time - Battle.Instance.StartLevelTime) * 100f); 
		// Example: target 20, 18 steps, time 2500, 1 restart and 5 back steps give 1600 + 500 +
		// 2900 + 2900 = 7900. Any time past 30 s makes the time part negative.
		int pScore = (Battle.Instance.TargetStep - Battle.Instance.Player.Step) * 300 + 1000; 
		pScore += (3000 - pTime);
		pScore += 3000 - Battle.Instance.RestartCount * 100; 
		pScore += 3000 - Battle.Instance.BackwardCount * 20; 

		// The rival's time is drawn from 80% of the player's time up to just under 150% of it.
		int rTime = Random.Range (pTime * 4 / 5, pTime * 3 / 2); 
		// One time in three, the rival's move count is random between the lower of steps and
		// target and 125% of the target. Otherwise it equals the target.
		int rStep = Random.Range (0, 3) == 0 ? 
			         Random.Range(Mathf.Min (Battle.Instance.Player.Step, Battle.Instance.TargetStep), Battle.Instance.TargetStep * 5 / 4) : 
			         Battle.Instance.TargetStep;
		// With zero restarts or zero back steps, the range is 0 to 0 and yields 0.
		int rRestart = Random.Range (0, (int)(Battle.Instance.RestartCount * 1.25f)); 
		int rBack = Random.Range (0, (int)(Battle.Instance.BackwardCount * 1.25f)); 
		int rScore = (Battle.Instance.TargetStep - rStep) * 300 + 1000; 
		rScore += (3000 - rTime);
		rScore += 3000 - rRestart * 100; 
		rScore += 3000 - rBack * 20; 

		// Ties go to the player.
		if(pScore >= rScore)
		{
			WinnerAvatar.mainTexture = P1Avatar.mainTexture; 
			WinnerName.text = P1Name.text; 

			P1Price.text = "20[F]";
			P2Price.text = "10[F]";
			
			Engine.Fish.Value += 20; 

			Engine.User.AddWin(); 

			if(Social.localUser.authenticated)
			{
				Social.ReportScore(pScore, "YOUR_LEADERBOARD_ID", null); 
			}

			Server.SubmitBlitzScore(); 
			Server.SubmitProgress(); 
			
			GameData.Achievements.AddProgress(GameData.AchievementType.Blitz, 1); 
			GameData.Achievements.SetProgress(GameData.AchievementType.Legue, Engine.User.Wins); 

			// When the player wins, the rival's figures are shown as dashes.
			P2Time.text = Localization.Get("lng_bliz_time") + ": --:--"; 
			P2Moves.text = Localization.Get("lng_bliz_moves") + ": ---"; 
			P2Score.text = Localization.Get("lng_bliz_score") + ": ---"; 
		}
		else
		{
			WinnerAvatar.mainTexture = P2Avatar.mainTexture; 
			WinnerName.text = P2Name.text; 
			
			P1Price.text = "10[F]";
			P2Price.text = "20[F]";
			
			Engine.Fish.Value += 10; 
			
			Engine.User.Lose++; 

			GameData.Achievements.SetFailed(GameData.AchievementType.Blitz); 

			UpdateTime(P2Time, rTime); 
			P2Moves.text = Localization.Get("lng_bliz_moves") + ": " + rStep; 
			P2Score.text = Localization.Get("lng_bliz_score") + ": " + rScore; 
		}

		UpdateTime(P1Time, pTime); 
		P1Moves.text = Localization.Get("lng_bliz_moves") + ": " + Battle.Instance.Player.Step; 
		P1Score.text = Localization.Get("lng_bliz_score") + ": " + pScore; 

		Engine.User.Save(); 
	}

	private void UpdateTime(UILabel lbl, int time)
	{
		Debug.Log("Time: " + time); 
		// Input is hundredths, e.g. 7534 shows as 1:15.34.
		int hundredths = time % 100; 
		
		int seconds = time / 100; 
		int minutes = seconds / 60;
		seconds %= 60; 

		lbl.text = string.Format("{0}: {1}:{2:00}.{3:00}", Localization.Get("lng_bliz_time"), minutes, seconds, hundredths); 
	}
}
