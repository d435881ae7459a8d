/*
 * Shows the daily bonus panel for days 1 to 5 or days 6 to 10, depending on DailyBonus.CountDay.
 * It fills the day and prize labels and animates the current day. Collecting the prize returns to
 * the main screen.
 */
using GameData;
using UnityEngine;

public class DailyBonusScreen : BaseScreen 
{
    public Animation[] Animations;
    public UILabel[] DayLabel;
    public UILabel[] PrizeLabel;
    public GameObject[] CharacterPanels;

    public int TestDay;

    public override void Init ()
    {
        base.Init ();
    }

    public override void Show ()
    {
        base.Show ();
        CharacterPanels[0].SetActive(DailyBonus.CountDay <= 5);
        CharacterPanels[1].SetActive(DailyBonus.CountDay > 5);
        SetDayInfo(DailyBonus.CountDay > 5 ? 6 : 1);
    }

    void SetDayInfo(int startDay)
    {
        for (int i = 0; i < DayLabel.Length; i++) {
            // The day is capped at startDay + 4, so widgets past the fifth repeat the last day;
            // with startDay 6, index 5 also shows day 10.
            int day = Mathf.Min(startDay + i, startDay + 4);
            DayLabel[i].text = Localization.Get("lng_daily_day") + " " + day;
        }

        for (int i = 0; i < PrizeLabel.Length; i++) {
            int day = Mathf.Min(startDay + i, startDay + 4);
            PrizeLabel[i].text = GameData.DailyBonus.Prize(day) + "[F]";
        }

        for (int i = 0; i < Animations.Length; i++) {
            int day = Mathf.Min(startDay + i, startDay + 4);
            // Only the widget matching today's count animates.
            Animations[i].enabled = day == GameData.DailyBonus.CountDay;
        }
    }

    public void CollectPrize()
    {
        GameData.DailyBonus.Collect ();
        UI.ShowScreen ("MainScreen");
    }
}
