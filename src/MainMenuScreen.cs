/*
 * Shows the main menu and opens DailyBonusScreen on top while the daily bonus is not collected.
 */
using UnityEngine;

public class MainMenuScreen : BaseScreen {

	public override void Show ()
	{
		base.Show ();
		if(!GameData.DailyBonus.Collected)
		{
			UI.ShowScreen("DailyBonusScreen");
		}
	}
}
