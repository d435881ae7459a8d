/*
 * Runs one puzzle board: it builds a grid of Box objects, places a Player and an optional mirrored
 * ReversePlayer, and either generates a level by walking the player across the grid, loads a
 * stored level, or lets the editor build one. Update drives everything per frame: it blocks input
 * while the show animation runs, replays the stored solution path step by step, and checks for
 * victory once both players stop. Most state is static (Instance, the current Level, mode flags,
 * the warp and rotate caches), so OnEnable must run to reset it before play. The editor tools
 * change Box.Selected and refresh the caches; SaveLevel writes the result back into
 * LevelData.Selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Battle : MonoBehaviour
{
    /// <summary>
    /// Number of back-move charges left. The count is stored in PlayerPrefs under "ch" as the
    /// parameter's own encrypted string, not as a plain number.
    /// </summary>
    public ProtectedSystem.ProtectedParameter BackCharge = new ProtectedSystem.ProtectedParameter(0, 21);

    /// <summary>
    /// Time.time at which the current show animation ends, or 0 when none is running. While it is
    /// non-zero, Update and the input handlers do nothing.
    /// </summary>
    public static float Animated;
    /// <summary>
    /// Scales the generator walk: the walk has about BattleWidth * BattleHeight * Complexity steps.
    /// A value of exactly 2 or 3 adds arrow boxes, and any value above 2 turns on the reverse
    /// player.
    /// </summary>
    public static float Complexity = 1f;

    /// <summary>
    /// Board size OnEnable passes to Generate. LoadLevel and the challenge stages in OnVictory
    /// overwrite it.
    /// </summary>
    public static int TargetWidth = 3;
    public static int TargetHeight = 3;

    public static bool IsBliz = false;
    public static bool IsChalange = false;
    public static GameData.Level Level;
    public static bool FinalGame = false;
    public static Battle Instance;
    public static bool EditorMode = false;
    public static bool EditorUI = false;
    public static bool LoadMode = false;
    public static bool NeedReverse = false;
    
    public Color[] Colors;
    public Color OffColor;

    public int FinalColorIndex;
    public GameObject BoxPrefab;

    public int BattleWidth;
    public int BattleHeight;
    public int BoxWidth;
    public int BoxHeight;

    /// <summary>
    /// Row-major grid of BattleWidth * BattleHeight boxes. Get reads cell (x, y) at index x + y *
    /// BattleWidth.
    /// </summary>
    public Box[] Boxes;
    public Player Player;
    public BattleUI BattleUI;
    public Player ReversePlayer;

    public bool Reverse = false;

    /// <summary>
    /// Ordered boxes of the solution path, one per step. Update replays it during help, and its
    /// length becomes TargetStep.
    /// </summary>
    public List<Box> LevelPath = new List<Box>();
    public List<Box> ReverseLevelPath = new List<Box>();

    /// <summary>
    /// Step count of the solution path. OnVictory awards a star when the player finishes in this
    /// many steps or fewer.
    /// </summary>
    public int TargetStep = 0;

    public UIPanel RootPanel;
    public Animation HelpButton; 

    public bool IsPlayPath;
    /// <summary>
    /// Index into LevelPath of the next step to replay. It advances even when Update skips a step.
    /// </summary>
    private int _pathIndex;

    public bool VictoryUpdate;
    /// <summary>
    /// Time.time before which Update takes no new action. Path playback uses it to pace steps, and
    /// the victory check uses it to wait after moves.
    /// </summary>
    private float _timeDelay;

    public float StartLevelTime;
    public int RestartCount;
    public int BackwardCount;
    public int HelpCount;

    /// <summary>
    /// Caches of the RotateMove and Warp boxes on the board. UpdateRotateBoxes and UpdateWarpBoxes
    /// rebuild them, and OnEnable clears them.
    /// </summary>
    public static Box[] RotateArrowBoxes;
    public static Box[] WarpBoxes;
    public static bool ShowGenerate;

    /// <summary>
    /// Returns the warp after the given one in WarpBoxes order, wrapping past the end. With three
    /// warps, the third one returns the first. Returns null when the box is not in the cache.
    /// </summary>
    public static Box GetNextWarp(Box box)
    {
        var index = -1;
        for (var i = 0; i < WarpBoxes.Length; i++)
        {
            if (WarpBoxes[i] == box)
            {
                index = i;
                break;
            }
        }
        if (index >= 0)
        {
            index++;
            if (index >= WarpBoxes.Length)
            {
                index = 0;
            }
            return WarpBoxes[index];
        }
        return null;
    }

    /// <summary>
    /// Mirror of GetNextWarp: it steps backwards, so the first warp returns the last one.
    /// </summary>
    public static Box GetPrevWarp(Box box)
    {
        var index = -1;
        for (var i = 0; i < WarpBoxes.Length; i++)
        {
            if (WarpBoxes[i] == box)
            {
                index = i;
                break;
            }
        }
        if (index >= 0)
        {
            index--;
            if (index < 0)
            {
                index = WarpBoxes.Length - 1;
            }
            return WarpBoxes[index];
        }
        return null;
    }


    /// <summary>
    /// Must run after any box type changes. Otherwise GetNextWarp and GetPrevWarp cycle through
    /// stale entries.
    /// </summary>
    public void UpdateWarpBoxes()
    {
        var warps = new List<Box>();
        for (var i = 0; i < Boxes.Length; i++)
        {
            if (Boxes[i] != null && Boxes[i].Type == Box.BoxType.Warp)
            {
                warps.Add(Boxes[i]);
            }
        }
        WarpBoxes = warps.ToArray();
    }

    public static void ResetGameParams()
    {
        EditorMode = false;
        LoadMode = false;
        EditorUI = false;
        Level = null;
        IsBliz = false;
        IsChalange = false;
    }

    public void Awake()
    {
        Instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // With no saved count, the player starts with 21 back-move charges.
        if (PlayerPrefs.HasKey("ch"))
        {
            BackCharge.SetEncryptionValue(PlayerPrefs.GetString("ch"));
        }
        else
        {
            BackCharge.Value = 21;
        }
    }

    public void OnEnable()
    {
        // Blitz and challenge games show the user's avatar chip; other games show the default
        // chip.
        if (IsBliz || IsChalange)
        {
            Player.Chip.mainTexture = Engine.User.Avatar.ChipTexture;
            ReversePlayer.Chip.mainTexture = Engine.User.Avatar.ChipTexture;
        }
        else
        {
            Player.Chip.mainTexture = Engine.User.Avatar.DefaultChipTexture;
            ReversePlayer.Chip.mainTexture = Engine.User.Avatar.DefaultChipTexture;
        }

        VictoryUpdate = false;

        IsPlayPath = false;
        FinalGame = false;

        RestartCount = 0;
        BackwardCount = 0;
        HelpCount = 0;
        StartLevelTime = Time.time;

        ReversePlayer.gameObject.SetActive(false);
        Reverse = false;

        WarpBoxes = new Box[0];
        RotateArrowBoxes = new Box[0];

        // Three start paths. The editor gets a fresh board with random starts but no walk. Load
        // mode rebuilds the stored Level. Any other mode generates a new level at TargetWidth x
        // TargetHeight.
        if (EditorMode)
        {
            ReversePlayer.gameObject.SetActive(NeedReverse);
            Reverse = NeedReverse;
            StartGenerateLevel(TargetWidth, TargetHeight);
        }
        else
        {
            if (LoadMode && Level != null)
            {
                LoadLevel(Level);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Level", "Generate", TargetWidth + "x" + TargetHeight + " (" + Complexity + ")", 1);

                Generate(TargetWidth, TargetHeight);
            }
        }
        UpdateAnchors();
        // The scale is computed now and computed again 0.1 s later.
        Invoke("UpdateAnchors", 0.1f);

        VictoryUpdate = false;
    }

    public void UpdateAnchors()
    {
        var windowSize = RootPanel.GetWindowSize();

        // Fits the board into the window, leaving 100 units of width and 700 of height free. For a
        // 1080 x 1920 window and a 4 x 4 board: min(980 / 4, 1220 / 4) = 245 per box. Dividing by
        // BoxWidth and BoxHeight makes each box span that many units.
        var scale = Mathf.Min((windowSize.x - 100) / BattleWidth, (windowSize.y - 700) / BattleHeight);
        transform.localScale = new Vector3(scale / BoxWidth, scale / BoxHeight);
    }

    public Box Get(int x, int y)
    {
        if (IsCorrect(x, y))
        {
            // Example on a 3-wide board: (2, 1) maps to index 2 + 1 * 3 = 5. Cells off the board
            // return null, which the generator and neighbour lookups rely on.
            return Boxes[x + y * BattleWidth];
        }
        return null;
    }

    public bool IsCorrect(int x, int y)
    {
        return x >= 0 && x < BattleWidth && y >= 0 && y < BattleHeight;
    }

    /// <summary>
    /// Turns every rotating arrow one way. Moves call it with true, and PlayerMoveBack calls it
    /// with false to undo a turn.
    /// </summary>
    public void RotateBoxes(bool forward)
    {
        for (var i = 0; i < RotateArrowBoxes.Length; i++)
        {                                      
            RotateArrowBoxes[i].RotateMoveArrow(forward);
        }
    }

    public void ResetRotateBoxes()
    {
        for (var i = 0; i < RotateArrowBoxes.Length; i++)
        {                                      
            RotateArrowBoxes[i].UpdateRotateArrow();
        }
    }

    public void UpdateRotateBoxes()
    {
        var arrowBoxes = new List<Box>();
        for (var i = 0; i < Boxes.Length; i++)
        {
            if (Boxes[i] != null && Boxes[i].Type == Box.BoxType.RotateMove)
            {
                arrowBoxes.Add(Boxes[i]);
            }
        }
        RotateArrowBoxes = arrowBoxes.ToArray();
    }

    public void CreateNewBattle(int width, int height)
    {
        BattleWidth = width;
        BattleHeight = height;
        CreateNewBattle();
    }

    [ContextMenu("Create new battle")]
    public void CreateNewBattle()
    {
        FinalGame = false;
        IsPlayPath = false;
        if (Boxes != null)
        {
            for (var i = 0; i < Boxes.Length; i++)
            {
                Destroy(Boxes[i].gameObject);
            }
        }
        Boxes = new Box[BattleWidth * BattleHeight];
        for (var i = 0; i < Boxes.Length; i++)
        {
            Boxes[i] = NGUITools.AddChild(gameObject, BoxPrefab).GetComponent<Box>();
            Boxes[i].id = i;
        }

        // Offset of the first box centre, so the grid is centred on the origin. With 3 columns of
        // width 100: -150 + 50 = -100, giving centres at -100, 0 and 100.
        var sx = -BattleWidth * BoxWidth / 2f + BoxWidth / 2f;
        var sy = -BattleHeight * BoxHeight / 2f + BoxHeight / 2f;

        for (var x = 0; x < BattleWidth; x++)
        {
            for (var y = 0; y < BattleHeight; y++)
            {
                Get(x, y).CachedTransform.localPosition = new Vector3(sx + x * BoxWidth, sy + y * BoxHeight);
                Get(x, y).ColorIndex = FinalColorIndex;
                Get(x, y).StartLevelIndex = FinalColorIndex;
                Get(x, y).x = x;
                Get(x, y).y = y;
                Get(x, y).Cost = 4;
            }
        }

        Player.Step = 0;
        Player.SetStartBox(Get(0, 0));
    }

    /// <summary>
    /// Puts the board back to its starting state. It restores each enabled box's color, clears the
    /// unlock flags, re-shows the lock objects and rotating arrows, and sends both players back to
    /// their start boxes with empty step lists.
    /// </summary>
    public void ResetLevel()
    {
        for (var i = 0; i < Boxes.Length; i++)
        {
            if (!Boxes[i].IsDisable)
            {
                Boxes[i].ColorIndex = Boxes[i].StartLevelIndex;
                Boxes[i].Unlock = false;
                if (Boxes[i].Type == Box.BoxType.Lock)
                {
                    Boxes[i].LockObject.SetActive(true);
                }
                // In the editor, a lock's sprite is also set back to opaque white.
                if (EditorMode && Boxes[i].Type == Box.BoxType.Lock)
                {
                    Boxes[i].LockObject.GetComponent<UISprite>().color = new Color(1, 1, 1, 1f);
                }
            }
        }
        Player.SetBox(Player.StartLevelBox);
        Player.Steps.Clear();
        Player.Step = 0;
        Player.LastBox = null;
        Player.CurrentBox = Player.StartLevelBox;
        if (Reverse)
        {
            ReversePlayer.SetBox(ReversePlayer.StartLevelBox);
            ReversePlayer.Steps.Clear();
            ReversePlayer.Step = 0;
            ReversePlayer.LastBox = null;
            ReversePlayer.CurrentBox = ReversePlayer.StartLevelBox;
        }
        VictoryUpdate = false;
        IsPlayPath = false;
        FinalGame = false;
        ResetRotateBoxes();
    }

    public void OnResetLevel()
    {
        if (Battle.Animated != 0 || Tutorial.IsActive)
            return;

        // The analytics event is only sent for a normal level: one with no editor level selected,
        // no path playback running, and a current Level set.
        if (LevelData.Selected == null && !IsPlayPath && Level != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("Level", "Reset", "Level: " + Level.GlobalId, Level.GlobalId);
        }

        ResetLevel();
        RestartCount++;
        ShowAnimateBoxes();

        Engine.User.ResetCount++;

    }

    public void OnPlayerMoveBack()
    {
        if (Battle.Animated != 0 || IsPlayPath || Tutorial.IsActive)
            return;

        // With no charges left, the button only offers a video ad. SetBackCharges refills the
        // charges as its callback, and no move is taken now.
        if (BackCharge.Value == 0)
        {
            Engine.ShowVideoAds(SetBackCharges, VideoAdsEvent.Charge);

            return;
        }

        if (!Player.CanMoveBack())
            return;

        // Charges are spent and saved only when Engine.IsFull and GameData.Tournament.IsWinner are
        // both false. Otherwise the move is free. The charge is saved before the move is made.
        if (!Engine.IsFull && !GameData.Tournament.IsWinner)
        {
            BackCharge--;

            PlayerPrefs.SetString("ch", BackCharge.GetEncryptionValue());
            PlayerPrefs.Save();
        }

        PlayerMoveBack();
    }

    private void SetBackCharges()
    {
        BackCharge.Value = 21;

        PlayerPrefs.SetString("ch", BackCharge.GetEncryptionValue());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Undoes one step for both players and turns the rotating arrows back to match. It does
    /// nothing while animating or when the player has no steps.
    /// </summary>
    public void PlayerMoveBack()
    {
        if (Battle.Animated != 0 || Player.Steps.Count == 0)
            return;

        if (LevelData.Selected == null && !IsPlayPath && Level != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("Level", "MoveBack", "Level: " + Level.GlobalId, Level.GlobalId);
        }

        Player.MoveBack();
        if (Reverse)
        {
            ReversePlayer.MoveBack();
        }
        RotateBoxes(false);

        BackwardCount++;

    }

    public void OnPlayPath()
    {
        if (Animated != 0 || Tutorial.IsActive)
            return;
        // Help is behind a video ad, and PlayPath runs as its callback.
        Engine.ShowVideoAds(PlayPath, VideoAdsEvent.Help);
    }

    /// <summary>
    /// Each hint request restarts the level. From the third request onward the tutorial's help path
    /// is shown instead of automatic playback. The first step is delayed 0.25 s after the request.
    /// </summary>
    public void PlayPath()
    {
        if (Animated != 0)
            return;

        HelpCount++;

        ResetLevel();
        // When playback is chosen, it starts at the first path step and begins 0.25 s later.
        if (HelpCount >= 3)
        {
            Tutorial.Instance.ShowHelpPath();
        }
        else
        {
            IsPlayPath = true;
            _pathIndex = 0;
            _timeDelay = Time.time + 0.25f;
        }

        Engine.User.HelpCount++;

        if (LevelData.Selected == null && Level != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("Level", "Help", "Level: " + Level.GlobalId, Level.GlobalId);
        }

    }

    public void Update()
    {
        if (Animated != 0)
        {
            if (Animated < Time.time)
            {
                Animated = 0f;
            }
            return;
        }

        // Path playback runs one step at a time. Each step waits until neither player is moving
        // and the pacing delay has passed.
        if (IsPlayPath && !Player.IsMove && !ReversePlayer.IsMove && _timeDelay < Time.time)
        {
            // At the end of the path the level is reset. ResetLevel clears IsPlayPath, which ends
            // playback.
            if (_pathIndex >= LevelPath.Count || _pathIndex < 0)
            {
                ResetLevel();
                return;
            }
            Box previous = null;
            if (_pathIndex - 1 < LevelPath.Count && _pathIndex - 1 >= 0)
            {
                previous = LevelPath[_pathIndex - 1];
            }

            // Offset from the next path box back to the player's box. The reverse player moves by
            // this offset, in the opposite direction to the player. Example: the player goes from
            // (1, 1) to (2, 1), x is -1, so the reverse player moves one box to the left.
            var x = Player.CurrentBox.x - LevelPath[_pathIndex].x;
            var y = Player.CurrentBox.y - LevelPath[_pathIndex].y;

            // A step is played only if it or the step before it is not an arrow box. When both are
            // arrow boxes the step is skipped, though _pathIndex still advances. A step onto the
            // box the player already occupies is also skipped.
            if (previous == null || previous.MoveBox == 0 || LevelPath[_pathIndex].MoveBox == 0)
            {
                if (LevelPath[_pathIndex].id != Player.CurrentBox.id)
                {
                    Player.Move(LevelPath[_pathIndex]);

                    if (Reverse)
                    {
                        ReversePlayer.Move(Get(ReversePlayer.CurrentBox.x + x, ReversePlayer.CurrentBox.y + y));
                    }
                    // Arrows turn after a step only when the previous box has no arrow.
                    if (previous == null || previous.MoveBox == 0)
                    {
                        RotateBoxes(true);
                    }


                    // The next step waits for the move time plus 0.375 s.
                    _timeDelay = Time.time + Player.MoveTime + 0.375f;
                }
            }
            _pathIndex++;
        }
        // Victory handling. While both players are idle, CheckVictory updates FinalGame. The first
        // move sets VictoryUpdate. On the first frame after both stop, CheckVictory has already
        // run earlier in that frame, so OnVictory sees the final position.
        if (!IsPlayPath)
        {
            if (!Player.IsMove && !ReversePlayer.IsMove && _timeDelay < Time.time)
            {
                if (!EditorMode)
                {
                    CheckVictory();
                }
            }
            if (!VictoryUpdate && (Player.IsMove || ReversePlayer.IsMove))
            {
                VictoryUpdate = true;
                _timeDelay = 0f;
            }

            if (VictoryUpdate && !Player.IsMove && !ReversePlayer.IsMove && _timeDelay == 0)
            {
                _timeDelay = Time.time + 0.25f;
            }

            if (VictoryUpdate && !Player.IsMove && !ReversePlayer.IsMove)
            {
                VictoryUpdate = false;
                _timeDelay = 0;
                if (FinalGame)
                {
                    OnVictory();
                }
            }
        }
    }

    /// <summary>
    /// FinalGame is true only when every box, disabled ones included, has FinalColorIndex. The loop
    /// stops at the first box that does not.
    /// </summary>
    public void CheckVictory()
    {
        FinalGame = true;
        for (var i = 0; i < Boxes.Length; i++)
        {
            FinalGame = FinalGame && Boxes[i].ColorIndex == FinalColorIndex;
            if (!FinalGame)
                break;
        }
    }

    public void Generate(int w, int h)
    {
        BattleWidth = w;
        BattleHeight = h;
        Generate();
    }

    /// <summary>
    /// Editor only: animates the given number of extra generator steps on the current board.
    /// </summary>
    public void NextGenerate(int steps)
    {
        if (!EditorMode || Player.IsMove)
            return;

        StartCoroutine(GenerateShow(steps));
    }

    /// <summary>
    /// Builds a level by walking the player from a random start. Each step changes the board, and
    /// EndGenerateLevel then freezes the result as the puzzle, with the walk as its solution.
    /// </summary>
    public void Generate()
    {
        TargetStep = 0;

        StartGenerateLevel();
        var startBox = Player.StartLevelBox;
        // The start box's cost is set from its four neighbours before the walk begins. Off-board
        // neighbours come through as null.
        startBox.UpdateCost(Get(startBox.x + 1, startBox.y), Get(startBox.x - 1, startBox.y),
                            Get(startBox.x, startBox.y + 1), Get(startBox.x, startBox.y - 1));
        //==========Complexity
        var stepCounter = (int)(BattleWidth * BattleHeight * Complexity);
        // Arrow boxes only appear at Complexity exactly 2 or 3. There are BattleWidth / 2 of them,
        // so 1 on a 3-wide board. A random direction from 1 to 4 is tried on a random box. The try
        // is undone and retried (i--) if the arrow points off the board, sits on either start box,
        // or points at a box that has its own arrow.
        if (Complexity == 2 || Complexity == 3)
        {
            var arrowCount = BattleWidth / 2;
            Debug.Log("Generate arrow: " + arrowCount);
            for (var i = 0; i < arrowCount; i++)
            {
                var box = Boxes[UnityEngine.Random.Range(0, Boxes.Length)];
                box.MoveBox = UnityEngine.Random.Range(1, 5);
                if (GetMoveBox(box) == null || Player.StartLevelBox == box || ReversePlayer.StartLevelBox == box ||
                    GetMoveBox(box).MoveBox != 0)
                {
                    box.MoveBox = 0;
                    i--;
                }
                if (box.MoveBox != 0)
                {
                    box.Type = Box.BoxType.Move;
                }

                box.UpdateArrow();
            }     
        }
        ReversePlayer.gameObject.SetActive(Complexity > 2);
        Reverse = Complexity > 2;
        var inf = 0;
        // The loop runs stepCounter + 1 times. For 4 x 4 at Complexity 1.5, stepCounter is 24,
        // giving 25 steps. The counter of 1000 stops the loop in any case.
        while (stepCounter >= 0)
        {
            inf++;
            GenerateNextStep();
            stepCounter--;
            if (inf > 1000)
                break;
        }
        EndGenerateLevel();
    }
    #region Generator
    /// <summary>
    /// Editor version of the walk loop: step + 1 generator steps, one every 0.35 s. It does not
    /// call EndGenerateLevel.
    /// </summary>
    IEnumerator GenerateShow(int step)
    {
        var inf = 0;
        while (step >= 0)
        {
            inf++;
            yield return new WaitForSeconds(0.35f);
            GenerateNextStep();
            step--;
            if (inf > 1000)
                break;

        }
    }

    /// <summary>
    /// Takes one generator step. The player moves to the cheapest neighbour, not counting the box
    /// it just came from, and ties are broken at random. If the move succeeds, the new box's cost
    /// is updated, and the reverse player tries the mirrored move.
    /// </summary>
    private void GenerateNextStep()
    {
        var boxes = new Box[4];
        var number = 0;
        var candidateCount = 0;

        var curx = Player.CurrentBox.x;
        var cury = Player.CurrentBox.y;

        var l = Get(curx - 1, cury);
        var r = Get(curx + 1, cury);
        var t = Get(curx, cury + 1);
        var b = Get(curx, cury - 1);

        // Neighbours that are off the board, or equal to LastBox, stay null and are never
        // candidates.
        Box cheapest = null;
        if (l == Player.LastBox)
            l = null;
        if (r == Player.LastBox)
            r = null;
        if (t == Player.LastBox)
            t = null;
        if (b == Player.LastBox)
            b = null;

        if (l != null)
        {
            cheapest = l;
        }
        if (r != null)
        {
            if (cheapest == null || cheapest.Cost > r.Cost)
                cheapest = r;
        }
        if (t != null)
        {
            if (cheapest == null || cheapest.Cost > t.Cost)
                cheapest = t;
        }
        if (b != null)
        {
            if (cheapest == null || cheapest.Cost > b.Cost)
                cheapest = b;
        }

        if (l != null && l.Cost == cheapest.Cost)
        {
            boxes[number++] = l;
            candidateCount++;
        }

        if (r != null && r.Cost == cheapest.Cost)
        {
            boxes[number++] = r;
            candidateCount++;
        }

        if (t != null && t.Cost == cheapest.Cost)
        {
            boxes[number++] = t;
            candidateCount++;
        }

        // The fourth slot needs no increment because it is the last one filled; candidateCount
        // counts the candidates. With no candidates, Random.Range(0, 0) returns 0 and boxes[0] is
        // null, so nothing moves.
        if (b != null && b.Cost == cheapest.Cost)
        {
            boxes[number] = b;
            candidateCount++;
        }

        var res = boxes[UnityEngine.Random.Range(0, candidateCount)];
        if (res != null && Player.GeneratorMove(res))
        {
            res.UpdateCost(Get(res.x + 1, res.y), Get(res.x - 1, res.y), Get(res.x, res.y + 1), Get(res.x, res.y - 1));
            if (Reverse)
            {
                // The reverse player moves by the opposite of the player's offset. If that move
                // fails, it records its current box as this turn's step, so it still logs one step
                // per turn.
                if (!ReversePlayer.GeneratorMove(Get(ReversePlayer.CurrentBox.x + curx - res.x, ReversePlayer.CurrentBox.y + cury - res.y)))
                {
                    ReversePlayer.Steps.Add(ReversePlayer.CurrentBox);
                    ReversePlayer.Step++;
                }
                else
                {
                    ReversePlayer.CurrentBox.UpdateCost(Get(ReversePlayer.CurrentBox.x + 1, ReversePlayer.CurrentBox.y), Get(ReversePlayer.CurrentBox.x - 1, ReversePlayer.CurrentBox.y), Get(ReversePlayer.CurrentBox.x, ReversePlayer.CurrentBox.y + 1), Get(ReversePlayer.CurrentBox.x, ReversePlayer.CurrentBox.y - 1));
                }
            }
        }

        // Every positive StepCost drops by 5 after each step. A value of 12 goes to 7, then 2,
        // then -3, and then stays there.
        for (var i = 0; i < Boxes.Length; i++)
        {
            if (Boxes[i].StepCost > 0)
                Boxes[i].StepCost -= 5;
        }
    }

    #endregion

    public void StartGenerateLevel(int w, int h)
    {
        BattleWidth = w;
        BattleHeight = h;
        StartGenerateLevel();
    }

    /// <summary>
    /// The two starts are drawn independently and may fall on the same box.
    /// </summary>
    public void StartGenerateLevel()
    {
        CreateNewBattle();
        var rndx = UnityEngine.Random.Range(0, BattleWidth);
        var rndy = UnityEngine.Random.Range(0, BattleHeight);
        Player.Steps.Clear();
        Player.SetStartBox(Get(rndx, rndy));

        ReversePlayer.Steps.Clear();
        rndx = UnityEngine.Random.Range(0, BattleWidth);
        rndy = UnityEngine.Random.Range(0, BattleHeight);
        ReversePlayer.SetStartBox(Get(rndx, rndy));

        FinalGame = false;
    }

    /// <summary>
    /// Copies the walked steps into LevelPath (and ReverseLevelPath) and sends both players back to
    /// their starts. It sets TargetStep to the path length. Whatever colors the walk left become
    /// each box's starting color, so the player has to bring every box back to FinalColorIndex.
    /// </summary>
    public void EndGenerateLevel()
    {
        LevelPath.Clear();
        LevelPath.AddRange(Player.Steps);
        Player.Steps.Clear();
        Player.Step = 0;
        Player.LastBox = null;
        Player.SetBox(Player.StartLevelBox);
        if (Reverse)
        {
            ReverseLevelPath.Clear();
            ReverseLevelPath.AddRange(ReversePlayer.Steps);
            ReversePlayer.Steps.Clear();
            ReversePlayer.Step = 0;
            ReversePlayer.LastBox = null;
            ReversePlayer.SetBox(ReversePlayer.StartLevelBox);
        }
        TargetStep = LevelPath.Count;

        for (var i = 0; i < Boxes.Length; i++)
        {
            Boxes[i].StartLevelIndex = Boxes[i].ColorIndex;
        }
        FinalGame = false;

        ShowAnimateBoxes();
    }
    float _lastAnimate;
    /// <summary>
    /// Plays the board's show animation and sets Animated, which blocks input until it ends. A
    /// random choice decides whether each box's delay comes from its color index (0.22 s per index)
    /// or from its distance to the centre.
    /// </summary>
    public void ShowAnimateBoxes()
    {
        if (Animated != 0)
            return;

        _lastAnimate = Time.time;

        var animateType = UnityEngine.Random.Range(0, 2) == 1;
        // Half the longer side of the board. For 4 x 4 it is 2, so the players appear after 0.6 s
        // and input unlocks after 1.1 s.
        var normalizeScale = Mathf.Max(BattleWidth, BattleHeight) / 2f;
        for (var i = 0; i < Boxes.Length; i++)
        {
            if (animateType)
            {
                Boxes[i].ShowBox(Boxes[i].ColorIndex * 0.22f);
            }
            else
            {
                Boxes[i].ShowBox(Boxes[i].CachedTransform.localPosition.magnitude / (1700f * normalizeScale));
            }
        }
        Player.gameObject.SetActive(false);
        ReversePlayer.gameObject.SetActive(false);
        Animated = Time.time + normalizeScale * 0.3f + 0.5f;
        Invoke("ShowPlayer", normalizeScale * 0.3f);
    }

    /// <summary>
    /// Shows the players with a tween from 2.25 times their position back to their position.
    /// </summary>
    void ShowPlayer()
    {
        Player.gameObject.SetActive(true);
        Player.GetComponent<Animation>().Play("ShowBox");
        var pos = TweenPosition.Begin(Player.gameObject, 0.33f, Player.transform.localPosition);
        pos.from = pos.to * 2.25f;
        Player.transform.localPosition = pos.from;
        if (Reverse)
        {
            ReversePlayer.gameObject.SetActive(true);
            ReversePlayer.GetComponent<Animation>().Play("ShowBox");
            pos = TweenPosition.Begin(ReversePlayer.gameObject, 0.33f, ReversePlayer.transform.localPosition);
            pos.from = pos.to * 2.25f;
            ReversePlayer.transform.localPosition = pos.from;
        }

        // A user who has never used help sees the help tutorial on the first replay after a
        // restart: RestartCount is 1, because OnResetLevel counts the restart before the
        // animation. Other users see the help button shake whenever RestartCount + 1 is a multiple
        // of 3, so at 2, 5, 8 and so on.
        if (Engine.User.HelpCount == 0)
        {
            if (RestartCount + 1 == 2)
            {
                Tutorial.Instance.ShowHelpTutorial();
            }
        }
        else
        {
            if ((RestartCount + 1) % 3 == 0)
            {
                ActiveAnimation.Play(HelpButton, "ButtonHelpShake", AnimationOrTween.Direction.Forward);
            }
        }
    }

    /// <summary>
    /// Rebuilds a stored level. It uses boxes by index for the starts and paths, a color of -1 for
    /// disabled boxes, and a ReverseStartBox of -1 or below for no reverse player.
    /// </summary>
    public void LoadLevel(GameData.Level level)
    {
        TargetWidth = level.Width;
        TargetHeight = level.Height;
        CreateNewBattle(level.Width, level.Height);

        Player.Steps.Clear();
        Player.Step = 0;
        Player.SetStartBox(Boxes[level.StartBox]);

        LevelPath.Clear();

        for (var i = 0; i < level.Path.Length; i++)
        {
            LevelPath.Add(Boxes[level.Path[i]]);
        }

        TargetStep = LevelPath.Count;

        if (level.ReverseStartBox >= 0)
        {
            ReversePlayer.gameObject.SetActive(true);
            Reverse = true;
            ReversePlayer.Steps.Clear();
            ReversePlayer.Step = 0;
            ReversePlayer.SetStartBox(Boxes[level.ReverseStartBox]);
            ReverseLevelPath.Clear();

            for (var i = 0; i < level.ReversePath.Length; i++)
            {
                ReverseLevelPath.Add(Boxes[level.ReversePath[i]]);
            }
        }
        else
        {
            ReversePlayer.gameObject.SetActive(false);
            Reverse = false;
        }

        for (var i = 0; i < Boxes.Length; i++)
        {
            Boxes[i].Type = Box.BoxType.None;
            // A disabled box is hidden and keeps the final color that CreateNewBattle gave it, so
            // it never blocks CheckVictory.
            if (level.Colors[i] == -1)
            {
                Boxes[i].IsDisable = true;
                Boxes[i].gameObject.SetActive(false);
            }
            else
            {
                Boxes[i].ColorIndex = level.Colors[i];
                Boxes[i].StartLevelIndex = Boxes[i].ColorIndex;
            }

            // Decodes the MoveBoxes value that SaveLevel writes. 0 is a plain box. 1 to 4 is an
            // arrow in that direction. 5 to 10 is cast straight to the box type. Above 10 is a
            // rotating arrow, with RotateBox equal to the value minus 10. The array is ignored
            // when it is missing or does not match Colors in length.
            if (level.MoveBoxes != null && level.MoveBoxes.Length == level.Colors.Length && level.MoveBoxes[i] != 0)
            {
                if (level.MoveBoxes[i] >= 5 && level.MoveBoxes[i] <= 10)
                {
                    Boxes[i].Type = (Box.BoxType)level.MoveBoxes[i];
                }
                else
                {
                    if (level.MoveBoxes[i] < 5)
                    {
                        Boxes[i].Type = Box.BoxType.Move;
                        Boxes[i].MoveBox = level.MoveBoxes[i];
                        Boxes[i].UpdateArrow();
                    }
                    else
                    {
                        Boxes[i].Type = Box.BoxType.RotateMove;
                        Boxes[i].RotateBox = level.MoveBoxes[i] - 10;
                        Boxes[i].UpdateRotateArrow();
                    }
                }

            }
        }

        // The caches are rebuilt after the types are set, so warps and rotating arrows work in the
        // loaded level.
        UpdateWarpBoxes();
        UpdateRotateBoxes();
        ShowAnimateBoxes();
    }

    /// <summary>
    /// Outside the editor it only opens the level viewer. In the editor it turns the walk into the
    /// level, leaves editor mode, trims fully disabled edge rows and columns, and writes everything
    /// into LevelData.Selected.
    /// </summary>
    public void SaveLevel()
    {
        if (EditorMode)
        {
            EndGenerateLevel();
        }

        if (!EditorMode)
        {
            UI.ShowWindow("EditorLevelViewer", false);
            return;
        }
        EditorMode = false;
        ResetLevel();
        BattleUI.OnEnable();

        var sdisable = true;
        var sstart = 0;
        var edisable = true;
        var eend = BattleWidth;
        // Scans columns from both edges at once. Each flag stays true only while every column so
        // far on its side is fully disabled. Example: width 5 with columns 0 and 4 disabled gives
        // sstart 1 and eend 4, so columns 1 to 3 are kept.
        for (var i = 0; i < BattleWidth; i++)
        {
            for (var j = 0; j < BattleHeight; j++)
            {
                sdisable = sdisable && Get(i, j).IsDisable;
                edisable = edisable && Get(BattleWidth - 1 - i, j).IsDisable;
            }
            if (sdisable)
                sstart++;
            if (edisable)
                eend--;
            if (!sdisable && !edisable)
                break;
        }
        var sydisable = true;
        var systart = 0;
        var eydisable = true;
        var yeend = BattleHeight;
        // Same trimming for rows, from the bottom and top edges.
        for (var j = 0; j < BattleHeight; j++)
        {
            for (var i = 0; i < BattleWidth; i++)
            {
                sydisable = sydisable && Get(i, j).IsDisable;
                eydisable = eydisable && Get(i, BattleHeight - 1 - j).IsDisable;
            }
            if (sydisable)
                systart++;
            if (eydisable)
                yeend--;
            if (!sydisable && ! eydisable)
                break;
        }
        RecreateBoxes(sstart, eend, systart, yeend);
        var lvl = LevelData.Selected;
        lvl.Width = BattleWidth;
        lvl.Height = BattleHeight;
        lvl.StartBox = Player.StartLevelBox.id;
        lvl.Path = new int[LevelPath.Count];
        for (var i = 0; i < LevelPath.Count; i++)
        {
            lvl.Path[i] = LevelPath[i].id;
        }
        if (Reverse)
        {
            lvl.ReverseStartBox = ReversePlayer.StartLevelBox.id;
            lvl.ReversePath = new int[ReverseLevelPath.Count];
            for (var i = 0; i < ReverseLevelPath.Count; i++)
            {
                lvl.ReversePath[i] = ReverseLevelPath[i].id;
            }
        }
        else
        {
            lvl.ReverseStartBox = -1;
            lvl.ReversePath = new int[0];
        }

        var hasMove = false;
        lvl.Colors = new int[Boxes.Length];
        for (var i = 0; i < Boxes.Length; i++)
        {
            lvl.Colors[i] = Boxes[i].IsDisable ? -1 : Boxes[i].ColorIndex;
            // MoveBoxes is written only when some box has an arrow or a special type. Otherwise it
            // is saved empty, and LoadLevel's length check then skips it.
            hasMove = hasMove || Boxes[i].MoveBox != 0 || Boxes[i].Type != Box.BoxType.None;
        }
        if (hasMove)
        {
            lvl.MoveBoxes = new int[Boxes.Length];
            for (var i = 0; i < Boxes.Length; i++)
            {
                switch (Boxes[i].Type)
                {
                    case Box.BoxType.Warp:
                    case Box.BoxType.Lock:
                        lvl.MoveBoxes[i] = (int)Boxes[i].Type;
                        break;
                    case Box.BoxType.Move:
                        lvl.MoveBoxes[i] = Boxes[i].MoveBox;
                        break;
                    case Box.BoxType.RotateMove:
                        // OnRotateArrow cycles RotateBox from 0 to 4, and 0 sets the type back to
                        // None. Rotating arrows are therefore saved as 11 to 14, above the 5 to 10
                        // range that LoadLevel casts to a type.
                        lvl.MoveBoxes[i] = Boxes[i].RotateBox + 10;
                        break;
                }
            }
        }
        else
        {
            lvl.MoveBoxes = new int[0];
        }

        lvl.SaveLevel();
        UpdateAnchors();
    }

    /// <summary>
    /// Keeps only columns sx to ex - 1 and rows sy to ey - 1, destroys the other boxes, and
    /// renumbers x, y and id for the smaller grid. Example: with sx 1 and ex 4, old (1, 0) becomes
    /// new (0, 0) with id 0.
    /// </summary>
    public void RecreateBoxes(int sx, int ex, int sy, int ey)
    {
        var w = ex - sx;
        var h = ey - sy;

        var boxes = new Box[w * h];

        for (var x = sx; x < ex; x++)
        {
            for (var y = sy; y < ey; y++)
            {
                boxes[x - sx + (y - sy) * w] = Get(x, y);
            }
        }

        for (var x = 0; x < BattleWidth; x++)
        {
            for (var y = 0; y < BattleHeight; y++)
            {
                if (x < sx || x >= ex || y < sy || y >= ey)
                {
                    Destroy(Get(x, y).gameObject);
                }
            }
        }

        Boxes = boxes;
        BattleWidth = w;
        BattleHeight = h;

        for (var x = 0; x < BattleWidth; x++)
        {
            for (var y = 0; y < BattleHeight; y++)
            {
                var box = Get(x, y);
                box.x = x;
                box.y = y;
                box.id = x + y * BattleWidth;
            }
        }
    }

    /// <summary>
    /// Tells whether a box is a start box or a step of either player. It returns false before
    /// anyone has moved, and checks the reverse player only when Reverse is on.
    /// </summary>
    public bool CheckBoxInPath(Box box)
    {
        if (Player.Steps.Count == 0 && ReversePlayer.Steps.Count == 0)
            return false;

        if (Player.StartLevelBox == box)
        {
            return true;
        }
        for (var i = 0; i < Player.Steps.Count; i++)
        {
            if (Player.Steps[i] == box)
            {
                return true;
            }
        }
        if (Reverse)
        {
            if (ReversePlayer.StartLevelBox == box)
            {
                return true;
            }

            for (var i = 0; i < ReversePlayer.Steps.Count; i++)
            {
                if (ReversePlayer.Steps[i] == box)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void OnVictory()
    {
        // An editor level with no stars and no complexity set only returns to the viewer. No
        // progress is saved and no ad is shown.
        if (LevelData.Selected != null && LevelData.Selected.YourStars == 0 &&
            LevelData.Selected.YourComplexity == 0)
        {
            UI.ShowWindow("EditorLevelViewer", false);
            return;
        }

        if (Level != null)
        {
            // Keeps the player's best step count, where 0 means not yet played. Example: 0 and a
            // win in 12 gives 12; a later win in 10 gives 10.
            Level.Steps = Level.Steps == 0 ? Player.Step : Mathf.Min(Player.Step, Level.Steps);
            Level.BestSteps = Mathf.Min(Level.BestSteps, Level.Steps);
            Level.Star = Level.Steps <= TargetStep;

            GameData.Game.SavePrefs();
            Server.SubmitProgress();

            if (LevelData.Selected == null)
            {
                GoogleAnalyticsV4.instance.LogEvent("Level", "Victory", "Level: " + Level.GlobalId, (int)(Time.time - StartLevelTime));
            }

            UI.ShowScreen("Victory");
        }
        else
        {
            if (IsBliz)
            {
                UI.ShowScreen("BlizEndScreen");
            }
            else if (IsChalange)
            {
                // A challenge has three rounds, and the score can never fall below zero. After
                // rounds one and two, OnEnable is called again to build the next board: 4 x 4 at
                // 1.5, then 3 x 3 at 2. After round three, the score is submitted when the
                // tournament has changed or the new score is higher.
                GameData.Tournament.ChalangeIndex++;
                GameData.Tournament.ChalangeBackMoves += BackwardCount;
                GameData.Tournament.ChalangeRestarts += RestartCount;
                GameData.Tournament.ChalangeTime += Time.time - StartLevelTime;
                GameData.Tournament.ChalangeScore += GameData.Tournament.CalculateScore(Time.time - StartLevelTime, TargetStep - Player.Step, RestartCount,
                                        BackwardCount);
                if (GameData.Tournament.ChalangeScore < 0)
                    GameData.Tournament.ChalangeScore = 0;

                switch (GameData.Tournament.ChalangeIndex)
                {
                    case 1:
                        TargetWidth = 4;
                        TargetHeight = 4;
                        Battle.Complexity = 1.5f;
                        OnEnable();
                        break;
                    case 2:
                        TargetWidth = 3;
                        TargetHeight = 3;
                        Battle.Complexity = 2f;
                        OnEnable();
                        break;
                    case 3:
                        if (GameData.Tournament.Id != GameData.Tournament.TournamentId ||
                            GameData.Tournament.Score < GameData.Tournament.ChalangeScore)
                        {
                            GameData.Tournament.Place = 0;
                            Server.SubmitScore(GameData.Tournament.ChalangeScore);
                        }

                        UI.ShowScreen("EndChalangeScreen");
                        break;
                }
            }
            else
            {
                UI.ShowScreen("LevelScreen");
            }
        }

        Engine.ShowInterstitial();
    }

    /// <summary>
    /// Editor: moves the player's start to the selected box, but only before the player has taken
    /// any step.
    /// </summary>
    public void SetPlayerStartPosition()
    {
        if (Player.Steps.Count == 0)
        {
            Player.SetStartBox(Box.Selected);
        }
    }

    /// <summary>
    /// Editor: picking the reverse player's own box again removes the reverse player. Any other box
    /// turns it on and starts it there. This is allowed only before it has taken any steps.
    /// </summary>
    public void SetReversePlayerStartPosition()
    {
        if (ReversePlayer.Steps.Count != 0)
            return;
        if (Reverse && ReversePlayer.CurrentBox == Box.Selected)
        {
            ReversePlayer.gameObject.SetActive(false);
            Reverse = false;
        }
        else
        {
            ReversePlayer.gameObject.SetActive(true);
            Reverse = true;
            ReversePlayer.SetStartBox(Box.Selected);
        }
    }

    public void SwitchBox()
    {
        Box.Selected.OnSwitch();
    }

    /// <summary>
    /// Cycles the selected box's arrow through 0 to 4, where 0 means a plain box. The caches are
    /// refreshed because the change may remove a warp or rotating arrow.
    /// </summary>
    public void OnMoveBox()
    {
        Box.Selected.MoveBox++;
        if (Box.Selected.MoveBox > 4)
        {
            Box.Selected.MoveBox = 0;
        }
        Box.Selected.Type = Box.Selected.MoveBox == 0 ? Box.BoxType.None : Box.BoxType.Move;
        Box.Selected.UpdateArrow();
        UpdateWarpBoxes();
        UpdateRotateBoxes();
    }

    /// <summary>
    /// Switches the selected box between a warp and a plain box, and clears its unlock flag.
    /// </summary>
    public void OnWarp()
    {
        if (Box.Selected.Type == Box.BoxType.Warp)
        {
            Box.Selected.Type = Box.BoxType.None;
        }
        else
        {
            Box.Selected.Type = Box.BoxType.Warp;
        }
        Box.Selected.Unlock = false;

        UpdateWarpBoxes();
        UpdateRotateBoxes();
    }

    public void OnRotateArrow()
    {
        Box.Selected.RotateBox++;
        if (Box.Selected.RotateBox > 4)
        {
            Box.Selected.RotateBox = 0;
        }
        Box.Selected.Type = Box.Selected.RotateBox == 0 ? Box.BoxType.None : Box.BoxType.RotateMove;
        Box.Selected.UpdateRotateArrow();
        UpdateWarpBoxes();
        UpdateRotateBoxes();
    }

    public void OnLock()
    {
        if (Box.Selected.Type == Box.BoxType.Lock)
        {
            Box.Selected.Type = Box.BoxType.None;
        }
        else
        {
            Box.Selected.Type = Box.BoxType.Lock;
        }
        UpdateWarpBoxes();
        UpdateRotateBoxes();
    }

    /// <summary>
    /// Returns the box an arrow points to: 1 is x + 1, 2 is y - 1, 3 is x - 1, 4 is y + 1. A box
    /// with no arrow (0) returns itself. An arrow pointing off the board, or any other value,
    /// returns null. It depends on Instance being set.
    /// </summary>
    public static Box GetMoveBox(Box current)
    {
        switch (current.MoveBox)
        {
            case 0:
                return current;
            case 1:
                return Instance.Get(current.x + 1, current.y);
            case 2:
                return Instance.Get(current.x, current.y - 1);
            case 3:
                return Instance.Get(current.x - 1, current.y);
            case 4:
                return Instance.Get(current.x, current.y + 1);
            default:
                return null;
        }
    }
}
