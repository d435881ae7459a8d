/*
 * Drives two guided modes on the battle board, reached through the static Instance that Awake
 * sets. The scripted mode steps _phase from 0 to 10, showing one arrow at a time and setting
 * AccessMove to one allowed direction, while Update advances the timed phases. The path mode shows
 * an arrow from the player's box to the next box on the battle's LevelPath after each move, and
 * waits while the player is moving. ResetTutorial clears both modes and restores the real buttons.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	public static Tutorial Instance;
	/// <summary>
	/// Active in either mode, but only the scripted mode reports that moves should be blocked.
	/// </summary>
	public static bool IsActive { get { return Instance._phase >= 0 || Instance._path; } } 
	public static bool NeedBlockMove { get { return Instance._phase >= 0; } } 
	
	/// <summary>
	/// Set per scripted phase. Its x and y are each -1, 0 or 1, the phases never set both to
	/// nonzero, and reset returns both to zero.
	/// </summary>
	public static Vector2 AccessMove = new Vector2(0f, 0f);

	public GameObject BackButtonReal; 
	public GameObject BackButtonFake; 
	public GameObject BackButtonTooltip;

	public GameObject ResetButtonReal; 
	public GameObject ResetButtonFake; 
	public GameObject ResetButtonTooltip;

	public GameObject HelpButtonReal; 
	public GameObject HelpButtonFake; 
	public GameObject HelpButtonTooltip;
	public GameObject HelpButtonContinue;

	public GameObject LineLeft; 
	public GameObject LineRight; 
	public GameObject LineTop; 
	public GameObject LineBottom; 

	public GameObject Shadow; 

	public UILabel TargetStep; 
	public UILabel TotalStep; 

	/// <summary>
	/// A value of -1 means the scripted tutorial is off, and the first NextPhase call makes it 0.
	/// </summary>
	private int _phase = -1; 

	public static void StartTutorial()
	{
		Instance.ResetTutorial(); 
		Instance.NextPhase(); 
	}

	public static void EndTutorial()
	{
		Instance.ResetTutorial(); 
	}

	/// <summary>
	/// In path mode, this works out the next arrow and returns without touching _phase. Otherwise
	/// it advances the scripted phase by one.
	/// </summary>
	public void NextPhase()
	{
		if(_path)
		{
			ResetArrow(); 

			// During a move the player's box is not final, so Update calls back once the move
			// ends.
			if(Battle.Instance.Player.IsMove)
			{
				_pathUpdate = true; 
				return; 
			}

			// Step counts the moves taken, so index is the path slot the player should now be on,
			// or -1 before any move.
			var index = Battle.Instance.Player.Step - 1; 

			// Path mode ends when no path box remains ahead, or when the player has left the path.
			if(Battle.Instance.LevelPath.Count <= index + 1)
			{
				_path = false; 
			}
			else if(index >= 0 && Battle.Instance.LevelPath[index] != Battle.Instance.Player.CurrentBox)
			{
				_path = false; 
			}
			else
			{
				Box prev = index >= 0 ? Battle.Instance.LevelPath[index] : Battle.Instance.Player.StartLevelBox; 
				Box next = Battle.Instance.LevelPath[index + 1]; 
			
				// Example: prev (2,3) and next (3,3) give x=1 and the right arrow. A step of +1 in
				// y shows the top arrow.
				var x = next.x - prev.x; 
				var y = next.y - prev.y; 

				if(x != 0)
				{
					if(x > 0)
						LineRight.SetActive(true); 
					else
						LineLeft.SetActive(true); 
				}
				else if(y > 0)
					LineTop.SetActive(true);
				else
					LineBottom.SetActive(true);
			}

			return; 
		}

		_phase++; 

		// Phases 2 and 4 start timers that Update uses to advance on its own. The other phases
		// wait for a NextPhase call.
		switch (_phase)
		{
		case 0:
			LineRight.SetActive(true); 
			AccessMove.x = 1f; 
			break;

		case 1:
			LineRight.SetActive(false); 
			LineLeft.SetActive(true); 
			AccessMove.x = -1f; 
			break;

		case 2:
			LineLeft.SetActive(false); 
			AccessMove.x = 0f; 

			_nextPhase = 1f; 
			break;

		case 3:
			Shadow.SetActive(true); 
			BackButtonReal.SetActive(false); 
			BackButtonFake.SetActive(true); 
			BackButtonTooltip.SetActive(true); 
			break;

		case 4:
			Shadow.SetActive(false); 
			BackButtonReal.SetActive(true); 
			BackButtonFake.SetActive(false); 
			BackButtonTooltip.SetActive(false); 

			// Phase 4 performs the back move itself, after restoring the real button.
			Battle.Instance.PlayerMoveBack(); 

			_nextPhase = 0.5f; 
			break;

		case 5:
			LineTop.SetActive(true); 
			AccessMove.y = 1f; 
			break;

		case 6:
			LineTop.SetActive(false); 
			LineLeft.SetActive(true); 
			AccessMove.y = 0f; 
			AccessMove.x = -1f; 
			break;

		case 7:
			LineLeft.SetActive(false); 
			LineBottom.SetActive(true); 
			AccessMove.y = -1f; 
			AccessMove.x = 0f; 
			break;

		case 8:
			LineBottom.SetActive(false); 
			LineRight.SetActive(true); 
			AccessMove.y = 0f; 
			AccessMove.x = 1f; 
			break;

		// Phase 9 changes nothing, and the next call (phase 10) ends the tutorial.
		case 9:
			break;

		case 10:
			EndTutorial(); 
			break;
		}
	}

	public void ShowHelpTutorial()
	{
		HelpButtonReal.SetActive(false); 
		HelpButtonFake.SetActive(true); 
		HelpButtonTooltip.SetActive(true); 
		HelpButtonContinue.SetActive(true); 
		Shadow.SetActive(true); 
	}

	public void OnHelp()
	{
		Engine.User.HelpCount++; 
		Engine.User.Save (); 
		
		Battle.Instance.PlayPath(); 
		OnContinue(); 
	}

	public void OnContinue()
	{
		Engine.User.HelpCount++; 
		Engine.User.Save (); 

		HelpButtonReal.SetActive(true); 
		HelpButtonFake.SetActive(false); 
		HelpButtonTooltip.SetActive(false); 
		HelpButtonContinue.SetActive(false); 
		Shadow.SetActive(false); 
	}

	public void ShowRestartTutorial()
	{
		ResetButtonReal.SetActive(false); 
		ResetButtonFake.SetActive(true); 
		ResetButtonTooltip.SetActive(true); 
		Shadow.SetActive(true); 

		TargetStep.SetActive(true); 
		TargetStep.text = Battle.Instance.TargetStep.ToString(); 
		TotalStep.SetActive(true); 
		TotalStep.text = Battle.Instance.Player.Step.ToString(); 
	}

	public void ShowHelpPath()
	{
		ResetTutorial(); 
		_path = true; 
		NextPhase(); 
	}

	public void OnReset()
	{
		// An active scripted tutorial rewinds to phase 0, while an inactive one stays off.
		if(_phase >= 0)
		{
			_phase = 0; 
		}

		Engine.User.ResetCount++; 
		Engine.User.Save (); 

		ResetButtonReal.SetActive(true); 
		ResetButtonFake.SetActive(false); 
		ResetButtonTooltip.SetActive(false); 
		Shadow.SetActive(false); 

		TargetStep.SetActive(false); 
		TotalStep.SetActive(false); 

		// The level is reset only after the restart prompt has been hidden.
		Battle.Instance.ResetLevel(); 
	}

	private float _nextPhase; 
	private bool _path, _pathUpdate; 

	private void Update()
	{
		// Counts the timer down by frame time and calls NextPhase once when it reaches zero.
		if(_nextPhase > 0f)
		{
			_nextPhase -= Time.deltaTime; 
			if(_nextPhase <= 0)
			{
				NextPhase(); 
			}
		}

		// Resumes the deferred path arrow on the first frame in which the player is no longer
		// moving.
		if(_pathUpdate)
		{
			if(!Battle.Instance.Player.IsMove)
			{
				_pathUpdate = false; 
				NextPhase(); 
			}
		}
	}

	/// <summary>
	/// Returns every object to its no-tutorial state. StartTutorial and ShowHelpPath call this
	/// before switching modes.
	/// </summary>
	public void ResetTutorial()
	{
		_path = false; 
		_phase = -1; 
		_nextPhase = 0f; 
		_pathUpdate = false; 
		AccessMove.x = 0f; 
		AccessMove.y = 0f; 

		BackButtonReal.SetActive(true); 
		HelpButtonReal.SetActive(true); 
		ResetButtonReal.SetActive(true); 

		BackButtonFake.SetActive(false); BackButtonTooltip.SetActive(false); 
		ResetButtonFake.SetActive(false); ResetButtonTooltip.SetActive(false); 
		HelpButtonFake.SetActive(false);  HelpButtonTooltip.SetActive(false);  HelpButtonContinue.SetActive(false); 

		LineLeft.SetActive(false); 
		LineRight.SetActive(false); 
		LineTop.SetActive(false); 
		LineBottom.SetActive(false); 
		Shadow.SetActive(false); 

		TargetStep.SetActive(false); 
		TotalStep.SetActive(false); 
	}

	private void ResetArrow()
	{
		LineLeft.SetActive(false); 
		LineRight.SetActive(false); 
		LineTop.SetActive(false); 
		LineBottom.SetActive(false); 
	}

	public void Awake()
	{
		// Every static member reads Instance, so this Awake must have run first.
		Instance = this; 
	}
}
