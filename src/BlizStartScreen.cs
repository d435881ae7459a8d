/*
 * Builds the pre-match blitz screen. It shows the player's real record beside an invented rival
 * with random statistics, a generated name and a random avatar. It then starts the match after two
 * seconds. Show fills both panels and schedules Startlevel, and Hide cancels that schedule.
 * Startlevel resets Battle, picks a board of 3 or 4 cells per side and a complexity band from the
 * blitz league, then switches to the game screen.
 */
using GameData;
using UnityEngine;

public class BlizStartScreen : BaseScreen 
{
    public UILabel P1Name;
    public UILabel P1Victory;
    public UILabel P1Lose;
    public UILabel P1Achive;
    public UITexture P1Avatar;

    public UILabel P2Name;
    public UILabel P2Victory;
    public UILabel P2Lose;
    public UILabel P2Achive;
    public UITexture P2Avatar;

    public override void Show ()
    {
        base.Show ();

        P1Victory.text = Localization.Get("lng_bliz_win") + ": " + Engine.User.Wins;
        P1Lose.text = Localization.Get("lng_bliz_lose") + ": " + Engine.User.Lose;
        P1Achive.text = Localization.Get("lng_bliz_achive") + ": " + Engine.User.Achivements + "/" + GameData.Achievements.Items.Length;

        // The opponent's record is made up: win count is drawn between two random bounds, e.g.
        // minWins = 100, maxWins = 900 gives a count in 100..899.
        int minWins = UnityEngine.Random.Range(10, 500);
        int maxWins = UnityEngine.Random.Range(500, 1500);
        int rivalWins = UnityEngine.Random.Range(minWins, maxWins);

        P2Victory.text = Localization.Get("lng_bliz_win") + ": " + rivalWins;
        // Integer Random.Range excludes its upper bound, so losses fall between half and one and a
        // half times the wins, e.g. 400 wins gives 200..599.
        P2Lose.text = Localization.Get("lng_bliz_lose") + ": " + UnityEngine.Random.Range(rivalWins/2, 3*rivalWins/2);
        P2Achive.text = Localization.Get("lng_bliz_achive") + ": " + UnityEngine.Random.Range(0, GameData.Achievements.Items.Length) + "/" + GameData.Achievements.Items.Length;

        P1Name.text = Engine.User.Name;
        P1Avatar.mainTexture = Engine.User.Avatar.Texture;

        MarkovNameGenerator generator = MarkovNameGenerator.CreateDefault ();
        // The rival's avatar index and name are stored in static fields of BlizEndScreen rather
        // than in locals, so they outlive this screen.
        BlizEndScreen.EAvatar = UnityEngine.Random.Range(0, Avatars.items.Length);
        P2Avatar.mainTexture = Engine.GetIco(BlizEndScreen.EAvatar);
        BlizEndScreen.EName = generator.GetNextName ();
        P2Name.text = BlizEndScreen.EName;

        Invoke ("Startlevel", 2);
    }

    public override void Hide ()
    {
        base.Hide ();
        // Without this, a screen hidden within the two-second delay would still start the battle.
        CancelInvoke ("Startlevel");
    }

    public void Startlevel()
    {
        Battle.ResetGameParams();
        LevelData.Selected = null;
        // The integer range excludes its upper bound, so each side is 3 or 4.
        Battle.TargetWidth = Random.Range(3, 5);
        Battle.TargetHeight = Random.Range(3, 5);
        
        int leagueId = GameData.Blitz.LeagueId;
        float min = 1.5f;
        float max = 2f;
        
        // Higher leagues get lower complexity: above 15 gives 1 to 1.5, 11 to 15 gives 1.5 to 2, 6
        // to 10 gives exactly 2, and 5 or less gives 2.1 to 3; e.g. league 12 draws from 1.5 to 2.
        if (leagueId > 15) {
            min = 1f;
            max = 1.5f;
        } else if (leagueId <= 15 && leagueId  > 10) {
            min = 1.5f;
            max = 2f;
        } else if (leagueId <= 10 && leagueId > 5) {
            min = 2f;
            max = 2f;
        } else {
            min = 2.1f;
            max = 3f;
        }
		
		Battle.Complexity = Random.Range(min, max);
        Battle.IsBliz = true;
        UI.ShowScreen("GameScreen");
    }
}
