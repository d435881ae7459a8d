/*
 * A single grid cell that holds its coordinates, color index, type, entry rule and a cost score,
 * and animates its appearance, color changes and direction arrows. Setting Type shows the matching
 * child object. Setting ColorIndex wraps the index around the Battle palette and starts a fill
 * overlay, which Update advances each frame. MoveBox encodes the allowed entry direction 1–4 that
 * CanMove checks. RotateMoveArrow steps MoveBox and tweens the arrow, and OnRotateMoveArrow drives
 * that tween from Update. UpdateCost scores the cell against its four neighbours.
 */
using UnityEngine;


public class Box : MonoBehaviour {

    public static Box Selected;

    public enum BoxType { None = 0, Move = 5, Warp = 6, Lock = 7, RotateMove = 8 }

    public UISprite Sprite;
    public int StartLevelIndex;
    public Transform CachedTransform;
    
    
    public int id;
    public int x;
    public int y;

    public int Cost;
    public int StepCost;
    public bool IsDisable;

    /// <summary>
    /// 0 allows entry from any side. Values 1–4 restrict entry by the direction of the step, as
    /// checked in CanMove.
    /// </summary>
    public int MoveBox;
    BoxType _type;
    public BoxType Type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            WarpObject.SetActive(value == BoxType.Warp);
            LockObject.SetActive(value == BoxType.Lock);
            MoveArrow.SetActive(value == BoxType.Move);
            RotateArrow.SetActive(value == BoxType.RotateMove);
        }
    } 

    public bool Unlock;
    public GameObject LockObject;
    public GameObject WarpObject;
    public GameObject MoveArrow;
    public GameObject RotateArrow;

    public UISprite SpriteColor;
    float _showAnimStart;
    Animation Anim;

    public int RotateBox;
    Transform _transformRotate;
    Vector3 _startRotate;
    Vector3 _endRotate;
    float _timeRotate = 1;

    int _colorIndex;
    /// <summary>
    /// The setter wraps only to the ends: with 4 colors, 4 or 9 become 0 and -1 or -5 become 3.
    /// Every set restarts the fill animation.
    /// </summary>
    public int ColorIndex 
    {
        get
        {
            return _colorIndex;
        }
        set
        {
            _colorIndex = value;

            if (_colorIndex >= Battle.Instance.Colors.Length)
            {
                _colorIndex = 0;
            }
            if (_colorIndex < 0)
            {
                _colorIndex = Battle.Instance.Colors.Length - 1;
            }

            ChangeColor();
        }
    }

    public void Awake()
    {
        CachedTransform = transform;
        Anim = GetComponent<Animation>();
        Anim.enabled = false;
    }

    /// <summary>
    /// Cost is StepCost plus a term for each neighbour. For example, StepCost 5, left missing
    /// (+20), right same color (+10), top one index higher (-20) and bottom unrelated (0) give 15.
    /// </summary>
    public void UpdateCost(Box left, Box right, Box top, Box bottom)
    {
        Cost = 0;

        Cost += StepCost;

        AddCost(left);
        AddCost(right);
        AddCost(top);
        AddCost(bottom);


    }

    private void AddCost(Box box)
    {
        // A missing neighbour (grid edge) adds 20.
        if (box == null)
        {
            Cost += 20;
            return;
        }

        // Plain integer comparison with no wrap-around: same index +10, neighbour one higher -20,
        // neighbour one lower +30.
        if (box._colorIndex == _colorIndex)
        {
            Cost += 10;
        }

        if (box._colorIndex - 1 == _colorIndex)
        {
            Cost -= 20;
        }

        if (box._colorIndex + 1 == _colorIndex)
        {
            Cost += 30;
        }

    }

    /// <summary>
    /// Only works in the editor. It toggles the disabled flag and shows OffColor or the box's own
    /// color.
    /// </summary>
    public void OnSwitch()
    {
        if (!Battle.EditorMode) return;
        IsDisable = !IsDisable;
        Sprite.color = (IsDisable) ? Battle.Instance.OffColor : Battle.Instance.Colors[_colorIndex];
    }

    public void ShowBox(float delay)
    {
        // A non-zero value means a show is pending. Until then the box is invisible and tinted
        // with the final color.
        _showAnimStart = Time.time + delay;
        Sprite.color = Battle.Instance.Colors[Battle.Instance.FinalColorIndex];
        GetComponent<AnimatedAlpha>().alpha = 0f;
        Anim.enabled = false;
    }
    public void Update () 
    {
        // When due, this clears the pending time, tweens in over 0.33 s from 2.25 times the
        // resting position, plays ShowBox and cancels any running fill.
        if (_showAnimStart != 0 && _showAnimStart <= Time.time)
        {
            _showAnimStart = 0;
            var tween = TweenPosition.Begin(gameObject, 0.33f, CachedTransform.localPosition);
            tween.from = tween.to * 2.25f;
            CachedTransform.localPosition = tween.from;
            Anim.enabled = true;
            Anim.Play("ShowBox");
            _changeColor = 1;
            SpriteColor.SetActive(false);
        }


        if (Anim.enabled && !Anim.isPlaying)
        {
            Anim.enabled = false;
            // After the show animation, a box whose sprite still differs from its color index
            // flips: it rotates to 90° on X, then SwitchColor sets the color and rotates back from
            // -90°.
            if (_showAnimStart == 0 && Sprite.color != Battle.Instance.Colors[_colorIndex])
            {
                var tween = UITweener.Begin<TweenRotation>(gameObject, 0.11f);
                tween.from = new Vector3(0f, 0f, 0f);
                tween.to = new Vector3(90f, 0f, 0f);
                tween.onFinished.Add(new EventDelegate(SwitchColor)
                {
                    oneShot = true
                });
            }
        }

        // The fill runs from 0 to 1 at 4 per second, about 0.25 s. Exact 1 means idle, because it
        // is always clamped to exactly 1; then the overlay hides and the base sprite takes the new
        // color.
        if (_changeColor != 1)
        {
            _changeColor += Time.deltaTime * 4;
            if (_changeColor >= 1)
            {
                _changeColor = 1;
                SpriteColor.SetActive(false);
                Sprite.color = Battle.Instance.Colors[_colorIndex];
            }
            else
            {
                SpriteColor.fillAmount = _changeColor;
            }
        }

        OnRotateMoveArrow();
    }

    void SwitchColor()
    {
        var tween = UITweener.Begin<TweenRotation>(gameObject, 0.11f);
        tween.from = new Vector3(-90f, 0f, 0f);
        tween.to = new Vector3(0f, 0f, 0f);
        Sprite.color = Battle.Instance.Colors[_colorIndex];
    }

    float _changeColor = 1;
    public void ChangeColor()
    {
        SpriteColor.color = Battle.Instance.Colors[_colorIndex];
        SpriteColor.SetActive(true);
        SpriteColor.fillAmount = 0;
        _changeColor = 0;       
    }

    /// <summary>
    /// Direction is this box minus from: 1 needs x increasing, 2 y decreasing, 3 x decreasing, 4 y
    /// increasing. Any other value, or a null from with a restriction, refuses.
    /// </summary>
    public bool CanMove(Box from)
    {
        if (MoveBox == 0) return true;
        if (from == null) return false;
        int dx = x - from.x;
        int dy = y - from.y;
        switch (MoveBox)
        {
            case 1:
                return dx > 0;
            case 2:
                return dy < 0;
            case 3:
                return dx < 0;
            case 4:
                return dy > 0;
        }

        return false;
    }


    [ContextMenu("UpdateArrow")]
    public void UpdateArrow()
    {
        // Only applies to Move type. It restarts the arrow animation if visible and turns the
        // arrow to the MoveBox angle.
        if (Type != BoxType.Move) return;
        if (MoveArrow.activeSelf)
        {
            MoveArrow.GetComponent<Animation>().enabled = true;
            MoveArrow.GetComponent<Animation>().Play();           
        }

        switch (MoveBox)
        {           
            case 1:
                MoveArrow.transform.localEulerAngles = new Vector3(0f,0f, -90f);
                break;
            case 2:
                MoveArrow.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                break;
            case 3:
                MoveArrow.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                break;
            case 4:
                MoveArrow.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                break;
        }
    }

    [ContextMenu("UpdateRotateArrow")]
    public void UpdateRotateArrow()
    {
        // MoveBox is set to one before RotateBox, then advanced by RotateMoveArrow, so it ends at
        // RotateBox wrapped into 1–4; for example, RotateBox 1 gives 0→4, then forward→1. The
        // rotation then snaps to its end.
        RotateArrow.SetActive(RotateBox != 0);
        if (RotateArrow.activeSelf)
        {
            RotateArrow.GetComponent<Animation>().enabled = true;
            RotateArrow.GetComponent<Animation>().Play();
        }
        MoveBox = RepeatIndex(RotateBox - 1, 4);
     
        _transformRotate = RotateArrow.transform;
        RotateMoveArrow(true);
        _timeRotate = 1;

        _startRotate = _endRotate;
        _transformRotate.localEulerAngles = _endRotate;
    }

    /// <summary>
    /// Steps MoveBox and sets up a tween that always turns 90°. For example, from 4 (0°) forward to
    /// 1 the end is 270°, and since the gap is over 90 it becomes -90°. Start angles at 270° or
    /// above, or at -360° or below, are shifted back by 360° so the values stay bounded.
    /// </summary>
    public void RotateMoveArrow(bool forward)
    {
        if (forward)
        {
            MoveBox = RepeatIndex(MoveBox + 1, 4);
        }
        else
        {
            MoveBox = RepeatIndex(MoveBox - 1, 4);
        }

        _startRotate = _endRotate;
        _timeRotate = 0;

        switch (MoveBox)
        {
            case 1:
                _endRotate = new Vector3(0f, 0f, 270f);
                break;
            case 2:
                _endRotate = new Vector3(0f, 0f, 180f);
                break;
            case 3:
                _endRotate = new Vector3(0f, 0f, 90f);
                break;
            case 4:
                _endRotate = new Vector3(0f, 0f, 0f);
                break;
        }

        if(_startRotate.z >= 270)
           _startRotate.z -= 360;

        if (_startRotate.z <= -360)
            _startRotate.z += 360;

        if (_endRotate.z - _startRotate.z > 90)
            _endRotate.z -= 360;

        if (_endRotate.z - _startRotate.z < -90)
            _endRotate.z += 360;
    }

    void OnRotateMoveArrow()
    {
        if (_timeRotate == 1) return;

        // The tween completes at 3 per second, about 0.33 s, lerping Euler angles.
        _timeRotate += Time.deltaTime * 3;
        if (_timeRotate >= 1)
        {
            _transformRotate.localEulerAngles = _endRotate;
            _timeRotate = 1;
        }
        else
        {
            _transformRotate.localEulerAngles = Vector3.Lerp(_startRotate, _endRotate, _timeRotate);
        }
    }

    /// <summary>
    /// Wraps into 1..max: with max 4, 0 gives 4 and 5 gives 1.
    /// </summary>
    static int RepeatIndex(int val, int max)
    {
        while (val < 1) val += max;
        while (val > max) val -= max;
        return val;
    }
}
