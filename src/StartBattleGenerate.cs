/*
 * Resets battle parameters, clears the selected level and opens GameScreen.
 */
using UnityEngine;

public class StartBattleGenerate : MonoBehaviour
{
	public void OnClick()
	{
		Battle.ResetGameParams();
		LevelData.Selected = null;
		UI.ShowScreen("GameScreen");
	}
}
