using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chip a player walks over the board with. Move advances the colour of each tile it enters by
/// one; GeneratorMove follows the same rules but turns the colour back by one, so a walk recorded
/// with GeneratorMove on the solved board, replayed in the same order with Move, solves it.
/// The chip is a child of the Battle object, like the boxes, and sits on the box's localPosition.
/// </summary>
public class Player : MonoBehaviour
{
    // How much a generator entry raises a tile's StepCost; Battle takes 5 off per generator step,
    // so a tile just walked over stays dearer for the next two steps.
    const int StepCostRaise = 10;

    public UITexture Chip;
    public float MoveTime = 0.15f;

    public Box CurrentBox;
    public Box LastBox;
    public int Step;
    public List<Box> Steps = new List<Box>();

    public Box StartLevelBox { get; private set; }
    // True while the chip still has legs to slide.
    public bool IsMove
    {
        get { return _legs.Count > 0; }
    }

    class Entry
    {
        public Box Box;
        public bool Jump;
        public bool Opened;
    }

    /// <summary>
    /// What one move did, so MoveBack can undo exactly that: the tiles entered (the carry-on
    /// included), the colour turn, any lock opened and the StepCost raised. Colours are turned back
    /// rather than restored, because Battle undoes the player before the mirrored player and both
    /// may have entered the same tile.
    /// </summary>
    class Record
    {
        public Box From;
        public Box Last;
        public int Turn;
        public int Raise;
        public int StepsEnd;
        public List<Entry> Entries = new List<Entry>();
    }

    struct Leg
    {
        public Vector3 To;
        public bool Jump;
    }

    readonly List<Record> _moves = new List<Record>();
    readonly List<Leg> _legs = new List<Leg>();
    Vector3 _legFrom;
    float _legTime;

    /// <summary>
    /// A play move: every entered tile advances its colour by one. It animates over MoveTime unless
    /// instant is set.
    /// </summary>
    public bool Move(Box box, bool instant = false)
    {
        return Walk(box, 1, 0, !instant);
    }

    /// <summary>
    /// A generator move: every entered tile turns its colour back by one and gets dearer for the
    /// generator. It is instant unless animate is set (editor swipes).
    /// </summary>
    public bool GeneratorMove(Box box, bool animate = false)
    {
        return Walk(box, -1, StepCostRaise, animate);
    }

    public bool CanMoveBack()
    {
        return Steps.Count > 0;
    }

    /// <summary>
    /// Undoes the last move with its carry-on and lock opening. An entry that was added from
    /// outside (a blocked mirrored player) is only taken off and counted down.
    /// </summary>
    public void MoveBack()
    {
        var end = _moves.Count > 0 ? _moves[_moves.Count - 1].StepsEnd : 0;
        if (Steps.Count > end)
        {
            Steps.RemoveAt(Steps.Count - 1);
            Step--;
            return;
        }
        if (_moves.Count == 0)
            return;

        var rec = _moves[_moves.Count - 1];
        _moves.RemoveAt(_moves.Count - 1);
        for (var i = rec.Entries.Count - 1; i >= 0; i--)
        {
            var entry = rec.Entries[i];
            var box = entry.Box;
            box.StepCost -= rec.Raise;
            if (box.StepCost < 0)
                box.StepCost = 0;
            if (entry.Opened)
            {
                ShowLock(box, false);
            }
            else
            {
                box.ColorIndex -= rec.Turn;
            }
            AddLeg(i > 0 ? rec.Entries[i - 1].Box : rec.From, entry.Jump);
        }
        Steps.RemoveRange(rec.StepsEnd - rec.Entries.Count, rec.Entries.Count);
        Step -= rec.Entries.Count;
        CurrentBox = rec.From;
        LastBox = rec.Last;
        if (!gameObject.activeInHierarchy)
            Finish();
    }

    public void SetStartBox(Box box)
    {
        StartLevelBox = box;
        LastBox = null;
        SetBox(box);
    }

    /// <summary>
    /// Puts the chip on the box at once. The undo history ends here: callers reset Steps with it.
    /// </summary>
    public void SetBox(Box box)
    {
        _moves.Clear();
        _legs.Clear();
        CurrentBox = box;
        if (box != null)
            transform.localPosition = box.transform.localPosition;
    }

    /// <summary>
    /// Refused: no tile, a disabled tile, the tile the chip is on or has just left, and a tile
    /// whose arrow does not let it in from the current tile.
    /// </summary>
    bool CanEnter(Box box)
    {
        return box != null && !box.IsDisable && box != CurrentBox && box != LastBox && box.CanMove(CurrentBox);
    }

    bool Walk(Box box, int turn, int raise, bool animate)
    {
        if (!CanEnter(box))
            return false;

        var rec = new Record { From = CurrentBox, Last = LastBox, Turn = turn, Raise = raise };
        Enter(rec, box, false);

        // A warp carries the chip on to the next warp and an arrow one tile on in its direction,
        // each as an entry of its own, when that tile may be entered from here. Only one carry-on.
        if (box.Type == Box.BoxType.Warp)
        {
            var next = Battle.GetNextWarp(box);
            if (CanEnter(next))
                Enter(rec, next, true);
        }
        else if (box.MoveBox != 0)
        {
            var next = Battle.GetMoveBox(box);
            if (CanEnter(next))
                Enter(rec, next, false);
        }

        rec.StepsEnd = Steps.Count;
        _moves.Add(rec);

        if (!animate || !gameObject.activeInHierarchy)
            Finish();
        return true;
    }

    void Enter(Record rec, Box box, bool jump)
    {
        var entry = new Entry { Box = box, Jump = jump };
        // A lock still closed opens on its first entry and keeps its colour that time.
        if (box.Type == Box.BoxType.Lock && !box.Unlock)
        {
            ShowLock(box, true);
            entry.Opened = true;
        }
        else
        {
            box.ColorIndex += rec.Turn;
        }
        box.StepCost += rec.Raise;
        rec.Entries.Add(entry);

        LastBox = CurrentBox;
        CurrentBox = box;
        Steps.Add(box);
        Step++;
        AddLeg(box, jump);
    }

    /// <summary>
    /// The editor keeps an opened lock in sight, dimmed, so the level maker still sees it.
    /// </summary>
    void ShowLock(Box box, bool open)
    {
        box.Unlock = open;
        if (Battle.EditorMode)
        {
            box.LockObject.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, open ? 0.5f : 1f);
        }
        else
        {
            box.LockObject.SetActive(!open);
        }
    }

    void AddLeg(Box box, bool jump)
    {
        if (_legs.Count == 0)
        {
            _legFrom = transform.localPosition;
            _legTime = 0;
        }
        _legs.Add(new Leg { To = box.transform.localPosition, Jump = jump });
    }

    void Finish()
    {
        if (_legs.Count > 0)
            transform.localPosition = _legs[_legs.Count - 1].To;
        _legs.Clear();
    }

    /// <summary>
    /// Slides the chip leg by leg, MoveTime each; a warp leg is a jump.
    /// </summary>
    void Update()
    {
        if (_legs.Count == 0)
            return;

        var leg = _legs[0];
        _legTime += Time.deltaTime;
        if (leg.Jump || _legTime >= MoveTime)
        {
            transform.localPosition = leg.To;
            _legs.RemoveAt(0);
            _legFrom = leg.To;
            _legTime = 0;
        }
        else
        {
            transform.localPosition = Vector3.Lerp(_legFrom, leg.To, _legTime / MoveTime);
        }
    }

    void OnDisable()
    {
        Finish();
    }
}
