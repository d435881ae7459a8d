/*
 * Runs the battle HUD. OnEnable picks the button sets and the tutorial state from the battle.
 * Update copies the step, target and back-charge counts into labels only when they change. OnHome
 * returns to the screen that matches the battle's mode.
 */
using UnityEngine;

public class BattleUI : MonoBehaviour
{
	public Player 		Player; 
	public Battle 		Battle;
	public GameObject	HelpButton;
	public GameObject	SaveButton;

	public UILabel 		Step; 
	public UILabel 		TargetStep;
	
	public UILabel 		Charges; 
	public GameObject 	ChargesAdd;

	public GameObject GameButtons; 
	public GameObject EditorButtons;

	public GameObject Tutorial;

	public int	_lastStep;
	public int	_lastTargetStep;
	private int	_lastCharges;
	
	public void OnEnable()
	{
		// A value of -1 forces the first Update to write every label, even when a count starts at
		// zero.
		_lastTargetStep = -1; 
		_lastStep = -1; 
		_lastCharges = -1; 

		HelpButton.SetActive(!Battle.EditorMode);
		GameButtons.SetActive(!Battle.EditorUI); 
		EditorButtons.SetActive(Battle.EditorUI); 
		Tutorial.SetActive(Battle.Level != null && Battle.Level.GlobalId == 1);

		// Tutorial state is cleared on every entry, and level 2 then starts the scripted tutorial.
		global::Tutorial.Instance.ResetTutorial(); 

		if(Battle.Level != null && Battle.Level.GlobalId == 2)
		{
			global::Tutorial.StartTutorial();
		}
	}
	
	public void OnDisable()
	{
		// The editor UI lasts for one showing only, so the next OnEnable shows the game buttons
		// unless EditorUI is set again.
		Battle.EditorUI = false;
	}

	public void Update()
	{
		if(_lastStep != Player.Step)
		{
			Step.text = Player.Step.ToString(); 
			_lastStep = Player.Step; 
		}

		if(_lastTargetStep != Battle.TargetStep)
		{
			TargetStep.text = Battle.TargetStep.ToString(); 
			_lastTargetStep = Battle.TargetStep; 
		}

		// When BackCharge is null, the charge label and the add button keep their last state. At
		// zero charges, the add button is shown.
		if(Battle.BackCharge != null && _lastCharges != Battle.BackCharge)
		{
			_lastCharges = Battle.BackCharge.Value; 

			if(_lastCharges == 0)
			{
				Charges.text = _lastCharges.ToString(); 
				ChargesAdd.SetActive(true); 
			}
			else
			{
				Charges.text = _lastCharges.ToString(); 
				ChargesAdd.SetActive(false);
			}
		}
	}

	public void OnHome()
	{
		// A level takes priority over the blitz and challenge flags. When none of these is set,
		// the screen falls back to LevelScreen.
		if(Battle.Level != null)
		{
			UI.ShowScreen("StageScreen"); 
		}
		else if(Battle.IsBliz)
		{
			UI.ShowScreen("OnlineScreen");
		}
		else if(Battle.IsChalange)
		{
			UI.ShowScreen("TournamentTopScreen");
		}
		else
		{
			UI.ShowScreen("LevelScreen"); 
		}
	}
}
