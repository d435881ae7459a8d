/*
 * Turns touch drags into single grid steps for two players: the main player steps in the drag
 * direction, and the reverse player, when active, steps the opposite way. A press clears the drag
 * total and arms one move. OnDrag adds up deltas, and OnMove makes at most one step once a
 * component passes MoveSence; after that, drags are ignored until the next press. Move applies
 * tutorial limits, picks editor or normal movement, and rotates the boxes after a success. In
 * editor mode, OnClick picks a box by raycast and places the editing controls over it.
 */
using UnityEngine;
using AnimationOrTween;

public class BattleInput : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static BattleInput Instance;
    public Player Player;
    public Player ReversePlayer;
    public Battle Battle;
    public Transform EditorControls;
    public Transform EditorCursor;

    public Animation BackButton;
    public Animation BackLocked;

    /// <summary>
    /// The drag distance a single axis must exceed to count as a step. For example, with 30, drags
    /// of (12,4) then (20,3) total x=32, which triggers Move(1,0).
    /// </summary>
    public float MoveSence;
    Vector2 _deltaMove;
    float _freeze;

    bool _move;

    public void Awake()
    {
        Instance = this;
    }

    public Box Get(int x, int y)
    {
        return Battle.Get(x,y);        
    }

    
    public void OnPress(bool value) 
    {
        if (value)
        {
            _deltaMove.x = 0;
            _deltaMove.y = 0;
            _move = true;
        }
        else
        {
            if(EditorCursor.GetActive())
            {
                HideEditorContols();
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
       
        // Drags are dropped while boxes animate, while either player is moving, while the editor
        // cursor is shown, after the game ends, or once this press has already produced a move.
        if (Battle.Animated != 0)
            return;

        if (Player.IsMove || ReversePlayer.IsMove)
            return;

        if (EditorCursor.GetActive())
            return;

        if (Battle.FinalGame)
            return;

        if (!_move)
            return;

        _deltaMove += delta;
        OnMove();
    }

    void OnMove()
    {
        // Checks run in the order left, right, down, up, so a diagonal drag past both limits tries
        // the horizontal step first. If Move refuses, the next branch is tried and the total is
        // kept, so further dragging can retry.
        if (_deltaMove.x < -MoveSence && Move(-1, 0))
        {
            _deltaMove.x = 0;
            _deltaMove.y = 0;
            _freeze = Time.time + 0.25f;
            _move = false;
        }
        else if (_deltaMove.x > MoveSence && Move(1, 0))
        {
            _deltaMove.x = 0;
            _deltaMove.y = 0;
            _freeze = Time.time + 0.25f;
            _move = false;
        }
        else if (_deltaMove.y < -MoveSence && Move(0, -1))
        {
            _deltaMove.x = 0;
            _deltaMove.y = 0;
            _freeze = Time.time + 0.25f;
            _move = false;
        }
        else if (_deltaMove.y > MoveSence && Move(0, 1))
        {
            _deltaMove.x = 0;
            _deltaMove.y = 0;
            _freeze = Time.time + 0.25f;
            _move = false;
        }
    }

    public bool Move(int dx, int dy)
    {
        // Victory is checked before each step outside the editor, and a win refuses the step.
        if (!Battle.EditorMode) Battle.CheckVictory();
        if (Battle.FinalGame)
            return false;

        // In a blocking tutorial phase only the allowed direction passes, and the phase advances
        // before the step itself is tried.
        if (Tutorial.IsActive && Tutorial.NeedBlockMove)
        {
            if (Tutorial.AccessMove.x != dx || Tutorial.AccessMove.y != dy)
            {
                return false;
            }
            Tutorial.Instance.NextPhase();            
        }

        bool access = false;
        bool anotherAccess = false;
        if (Battle.EditorMode)
        {
            // The reverse player's target mirrors the direction, so dx=1 moves it to x-1. It is
            // tried only if the main player moved.
            access = Player.GeneratorMove(Get(Player.CurrentBox.x + dx, Player.CurrentBox.y + dy), true);
            if (access && ReversePlayer.GetActive())
            {
                anotherAccess = ReversePlayer.GeneratorMove(Get(ReversePlayer.CurrentBox.x - dx, ReversePlayer.CurrentBox.y - dy), true);
            }
        }
        else
        {
            access = Player.Move(Get(Player.CurrentBox.x + dx, Player.CurrentBox.y + dy), false);
            if (access && ReversePlayer.GetActive())
            {
            
                anotherAccess = ReversePlayer.Move(Get(ReversePlayer.CurrentBox.x - dx, ReversePlayer.CurrentBox.y - dy), false);
            }
        }

        if (!access)
        {
            // A refused step onto the box the player just left plays the back-locked feedback at
            // that box.
            Box endBox = Get(Player.CurrentBox.x + dx, Player.CurrentBox.y + dy);

            if (endBox != null && endBox == Player.LastBox)
            {
                AnimateBack(endBox.transform.localPosition);
            }

            return false;
        }


        // When the reverse player is blocked, its current box is recorded as a step, as the
        // generator does, so its step count stays in line with the main player's.
        if (!anotherAccess && ReversePlayer.GetActive())
        {
            ReversePlayer.Steps.Add(ReversePlayer.CurrentBox);
            ReversePlayer.Step++;
        }
           
        Battle.RotateBoxes(true);
        
        // Shows the restart hint when the user has never reset and the step count has passed the
        // level's target.
        if (!Battle.EditorMode && Engine.User.ResetCount == 0 && Battle.TargetStep < Battle.Player.Step)
        {
           
            Tutorial.Instance.ShowRestartTutorial();
        }

        // Non-blocking tutorial phases advance on any successful step.
        if (Tutorial.IsActive && !Tutorial.NeedBlockMove)
        {
           Tutorial.Instance.NextPhase();
        }

        return true;
    }

    private void AnimateBack(Vector3 pos)
    {
        ActiveAnimation.Play(BackButton, "ButtonBackShake");
        BackLocked.transform.localPosition = pos;
        // Enables BackLocked, plays it forward and disables it when it ends.
        ActiveAnimation.Play(BackLocked, "BackLocked", Direction.Forward, EnableCondition.EnableThenPlay, DisableCondition.DisableAfterForward);
    }

    public void OnClick()
    {
        // Only works in the editor. A click while the cursor is shown just closes the controls.
        if (!Battle.EditorMode) return;

        if (EditorCursor.GetActive())
        {
            HideEditorContols();
            return;
        }

        Ray ray = UICamera.currentCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] raycasts = Physics.RaycastAll(ray);

        // Box.Selected is overwritten on each hit, so the first hit that is a Box outside the path
        // wins.
        for(int i = 0; i < raycasts.Length; i++)
        {
             Box.Selected = raycasts[i].collider.GetComponent<Box>();
             
             if(Box.Selected != null && !Battle.Instance.CheckBoxInPath(Box.Selected))
             {
                 ShowControls(raycasts[i].collider.transform);
                 return;
             }

        }
    }

    void ShowControls(Transform box)
    {
        EditorCursor.SetActive(true);
        EditorControls.SetActive(true);

        // The cursor sits on the box. The controls go to the scaled position, raised by
        // 50*scale+25 and clamped to x in [-75,75]; for example, box x=120 at scale 1 gives x=75.
        float scale = Battle.Instance.transform.localScale.x;
        Vector3 position = box.localPosition * scale;

        EditorCursor.localPosition = box.localPosition;

        position.y += 50 * scale + 25;
        if (position.x >= 75) position.x = 75;
        if (position.x <= -75) position.x = -75;


        EditorControls.localPosition = position;

    }

    void HideEditorContols()
    {
        EditorCursor.SetActive(false);
        EditorControls.SetActive(false);
    }

    void OnDisable()
    {
        HideEditorContols();
    }

}
