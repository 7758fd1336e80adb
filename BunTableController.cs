/*
 * Runs the board of a match-three game in Unity. It lays pooled bun sprites over pooled frame
 * sprites, turns touch or mouse input into swaps of adjacent buns, and destroys, drops and refills
 * buns through iTween animations whose completion callbacks come back to this class. The rules
 * live in the GameLogicMatchThree instance, and its GameGrid cells are the state that both the
 * rules and the sprites read and write. Per-column counters rise when a destroy, drop or spawn
 * tween starts and fall in its callback, and IsQuieted treats the board as still only when all of
 * them are zero. SetGameTableSize has to run before ShowGameTable and StartGameTable, and
 * StartGameTable starts the repeating UpdateByCheckGameStatus tick that finds matches, gives hints
 * and ends the game when time runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BunTableController : MonoBehaviour
{
    /// <summary>
    /// Clips assigned in the Inspector. Each PlayEffectBy method plays one of them through this
    /// object's AudioSource with its own volume scale.
    /// </summary>
    public AudioClip audioClipShakeScreen;
    public AudioClip audioClipPunchScreen;
    public AudioClip audioClipSelected;
    public AudioClip audioClipSwitch;
    public AudioClip audioClipDestroy0;
    public AudioClip audioClipDestroy1;
    public AudioClip audioClipDestroy2;
    public AudioClip audioClipDestroy3;
    public AudioClip audioClipDestroy4;
    public AudioClip audioClipDestroy5;
    public AudioClip audioClipRandBomb;
    public AudioClip audioClipBombLine;
    public AudioClip audioClipBombCross;
    public AudioClip audioClipBombSquare;
    public AudioClip audioClipFireworkA;
    public AudioClip audioClipNewBorn;
    public AudioClip audioClipPreReBuild;
    public AudioClip audioClipTableRebuiding;
    public AudioClip audioClipTableLoaded;
    public AudioClip audioClipAutoHint;
    public AudioClip audioClipTimeAlert;
    public AudioClip audioClipStageClearBegin;
    public AudioClip audioClipGameOverBegin;
    public AudioClip audioClipNewRecord;
    /// <summary>
    /// Reference layout for a 640x960 screen. These statics are shared by every instance, and
    /// SetGameTableSize overwrites the grid width, row count, bun type count and bun scale for the
    /// current level.
    /// </summary>
    public static float normalScreenWidth = 640.0f;
    public static float normalScreenHeight = 960.0f;
    public static float normalGridWidth = 60.0f;
    public static int normalGridRowCount = 12;
    public static int normalBunTypeCount = 10;
    public static Vector3 normalScaleVector3 = new Vector3(0.25f, 0.25f, 0.25f);

    /// <summary>
    /// Range copied onto the AudioSource before every one-shot below.
    /// </summary>
    public float maxDistance = 500.0f;
    
    /// <summary>
    /// Timings in seconds. The tap delay stops a second press within 0.15 s from moving a
    /// selection. Drops take timeForDropBun per row, so a two-row fall lasts 0.245 s. Spawns in one
    /// column are staggered by timeForNewBunStep.
    /// </summary>
    private static float timeByTapDelay = 0.15f;
    private static float timeByRemoveBun = 0.228f;
    private static float timeForDropBun = 0.1225f;
    private static float timeForNewBunFly = 0.1734f;
    private static float timeForNewBunStep = 0.035f;
    private static float timeByExchangeBun = 0.15f;
    private static int rateWithRandBun = 10;
    /// <summary>
    /// Singleton reference, set in Awake and returned by Instance.
    /// </summary>
    private static BunTableController instance = null;
    /// <summary>
    /// World positions of the two top-centre buns, recorded in LoadTableToFullScreen and passed to
    /// the combo tip as its anchor.
    /// </summary>
    private Vector3 bunTop = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 bunBottom = new Vector3(0.0f, 0.0f, 0.0f);
    private int nCount = 0;
    public GameObject bunPrefab;
    public GameObject bunFramePrefab;
    public GameObject labelRebuild;
    public GameObject labelComboNiceGood;
    /// <summary>
    /// Cached in Start and fetched again in DisplayNiceGoodComboLabel if it is still null.
    /// </summary>
    private UILabel labelCacheCombo;
    /// <summary>
    /// Extra pulses left for the hint bun now shown. TipOneTime counts it down and sets it back to
    /// 3 before moving on to the next candidate.
    /// </summary>
    public int tipTimes = 3;
    public GameObject effectTypeA;
    public GameObject effectType;
    public GameObject effectStageClear;
    public GameObject effectFlame;
    public GameObject effectExplode;
    /// <summary>
    /// Pools for buns, frames and the two pooled particle effects. All four are built in Awake.
    /// </summary>
    protected GameObjectPool poolSpriteBun;
    protected GameObjectPool poolSpriteFrame;
    protected GameObjectPool poolEffectTypeA; 
    protected GameObjectPool poolEffectTypeB; 
    private Camera myFrontCamera;
    private GameObject goCamera;

    /// <summary>
    /// Index of the hint candidate now pulsing. It is always read modulo the length of
    /// lastSelectedBunByFinger.
    /// </summary>
    public int currentTipIndex = 0;

    /// <summary>
    /// Owns GameGrid and the match, swap and hint rules that this controller calls.
    /// </summary>
    private GameLogicMatchThree gameLogic = new GameLogicMatchThree();
    /// <summary>
    /// World-space centre of each cell, filled by SetGameTableSize. The array has the maximum size,
    /// and only the first columns-by-rows entries are used.
    /// </summary>
    private Vector3[,] GridPos = new Vector3[Const.MAX_COLS_COUNT, Const.MAX_ROWS_COUNT];
    /// <summary>
    /// Screen-pixel centre of cell (0,0). Every other cell is one scaled grid width further along.
    /// </summary>
    private float posLeft = 0.0f;
    private float posBottom = 0.0f;
    private float normalScale = 1.0f;
    /// <summary>
    /// Multiplier applied to the template particle sizes when a pooled effect is spawned.
    /// </summary>
    private float scaleByParticles = 1.0f;
    /// <summary>
    /// Per-column counts of destroy, drop and spawn tweens still running. Each is incremented when
    /// its tween starts and decremented in its completion callback.
    /// </summary>
    private int[] needToDestroyBunCount = new int[Const.MAX_COLS_COUNT];
    private int[] needToMoveBunCount = new int[Const.MAX_COLS_COUNT];
    private int[] needToBronBunCount = new int[Const.MAX_COLS_COUNT];
    /// <summary>
    /// Cursor of the cell-by-cell rebuild in RebuildGameTableUpdate, advancing along x and then y.
    /// </summary>
    private int nReBuildX = 0;
    private int nReBuildY = 0;
    private bool isHasRandType = false;
    private bool isEducation = false;
    private bool isCheckedEdu = false;
    /// <summary>
    /// Time.time of the last input or landing bun. A value of -1 means the idle hint was already
    /// shown since the last input, and 0 means no time has been recorded yet.
    /// </summary>
    private float fLastUserInputTime = 0.0f;
    /// <summary>
    /// comboHit turns a matched bun into a RandCombo8 bun when comboCount reaches comboLimit1 - 1,
    /// which is 3.
    /// </summary>
    private int comboLimit1 = 4;
    private int comboLimit2 = 5;
    /// <summary>
    /// Scoring matches since the last input or the last settled board.
    /// AddScoreLabelWithBunObjectPosition raises it by one per match.
    /// </summary>
    private int comboCount = 0;
    /// <summary>
    /// Column count for the current level, set by SetGameTableSize. It is an instance field, unlike
    /// the row count.
    /// </summary>
    public int normalGridColumnCount = 10;
    private Vector3 normalBunScale = new Vector3(0, 0, 0);
    /// <summary>
    /// One selected bun per touch fingerId, with slot 0 also used for the mouse. AutoTipChain
    /// reuses the same array to hold hint candidates, which is why input code restores the hint bun
    /// at currentTipIndex.
    /// </summary>
    private SpriteBun[] lastSelectedBunByFinger = new SpriteBun[Const.MAX_FINGER_COUNT];
    private float[] lastSelectedTimeByFinger = new float[Const.MAX_FINGER_COUNT];

    private float eduStartTime = 0.0f;
    /// <summary>
    /// Rebuilt for every destroy tween in AniDestroyBun and AniDestroyBunAll.
    /// </summary>
    private Hashtable scaleHash;
    /// <summary>
    /// Bun scale captured before a rebuild shrinks the board, then tweened back onto every bun.
    /// </summary>
    private Vector3 loadGameTable = new Vector3(0f, 0f, 0f);
    private int count = 0;
    /// <summary>
    /// Hold the most recently created effect; each new effect overwrites them.
    /// </summary>
    private GameObject effectFlame1;
    private GameObject prefab1;
    private GameObject prefab;

    /// <summary>
    /// Sets the AudioSource range and then plays a one-shot, as every player below does.
    /// PlayOneShot lets clips overlap instead of cutting off one that is already sounding.
    /// </summary>
    public void PlayMusicByNewRecord()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipNewRecord, 0.99f);
    }

    /// <summary>
    /// Plays the game-over clip at once and again 0.3 s later through PlayEffectByGameOverSound.
    /// </summary>
    public void PlayEffectByGameOverBegin()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipGameOverBegin, 0.99f);
        StartCoroutine(PlayEffectByGameOverSound());
    }

    /// <summary>
    /// Plays the stage-clear clip at once and again 0.5 s later through
    /// PlayEffectByStageClearSound.
    /// </summary>
    public void PlayEffectByStageClearBegin()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipStageClearBegin, 0.99f);
        StartCoroutine(PlayEffectByStageClearSound());
    }

    public void PlayEffectByTimeAlert()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipTimeAlert, 0.99f);
    }

    public void PlayEffectByAutoHint()
    {
    }

    public void PlayEffectByTableLoaded()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipTableLoaded, 0.359f);
    }

    public void PlayEffectByTableRebuilding()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipTableRebuiding, 0.99f);
    }

    public void PlayEffectByPreReBuild()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipPreReBuild, 0.99f);
    }

    /// <summary>
    /// Called once per row while the table first fills in CreateBunWithLineNumber.
    /// </summary>
    public void PlayEffectByNewBron()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipNewBorn, 0.095f);
    }

    public void PlayEffectByFireworkA()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipFireworkA, 0.99f);
    }

    public void PlayEffectByBombSquare()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipBombSquare, 0.99f);
    }

    public void PlayEffectByBombCross()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipBombCross, 0.99f);
    }

    public void PlayEffectByBombLine()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipBombLine, 0.99f);
    }

    public void PlayEffectByRandBomb()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipRandBomb, 0.99f);
    }

    /// <summary>
    /// Played on every selection change in Update.
    /// </summary>
    public void PlayEffectBySelected()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipSelected, 0.3f);
    }

    /// <summary>
    /// Played by HitTestByTwoBun for every pair that passes its checks, before MatchTestBothBun
    /// decides whether the move is allowed.
    /// </summary>
    public void PlayEffectBySwitch()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipSwitch, 0.35f);
    }

    public void PlayEffectByShakeScreen()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipShakeScreen, 0.7f);
    }

    public void PlayEffectByPunchScreen()
    {
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipPunchScreen, 0.5f);
    }

    /// <summary>
    /// Repeat of the stage-clear clip, started by PlayEffectByStageClearBegin. StopAllCoroutines
    /// cancels it if it runs within the delay.
    /// </summary>
    IEnumerator PlayEffectByStageClearSound()
    {
        yield return new WaitForSeconds(0.5f);
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipStageClearBegin, 0.99f);
    }

    IEnumerator PlayEffectByGameOverSound()
    {
        yield return new WaitForSeconds(0.3f);
        audio.maxDistance = maxDistance;
        audio.PlayOneShot(audioClipGameOverBegin, 0.99f);
    }

    /// <summary>
    /// n is the current combo count. Values 0 to 4 pick their own clip, with the volume rising from
    /// 0.7 to 0.8, and every other value falls through to audioClipDestroy5. Example: the third
    /// match in a chain has comboCount 2 and plays audioClipDestroy2 at 0.75.
    /// </summary>
    public void PlayEffectByDestroy(int n)
    {
        audio.maxDistance = maxDistance;
        switch (n)
        {
            case 0: audio.PlayOneShot(audioClipDestroy0, 0.7f); break;
            case 1: audio.PlayOneShot(audioClipDestroy1, 0.7f); break;
            case 2: audio.PlayOneShot(audioClipDestroy2, 0.75f); break;
            case 3: audio.PlayOneShot(audioClipDestroy3, 0.75f); break;
            case 4: audio.PlayOneShot(audioClipDestroy4, 0.8f); break;
            default: audio.PlayOneShot(audioClipDestroy5, 0.8f); break;
        }
    }

    /// <summary>
    /// Set to true by LoadTableToFullScreen once the guide step has been tried.
    /// </summary>
    public bool IsCheckedEdu
    {
        get { return isCheckedEdu; }
        set { isCheckedEdu = value; }
    }

    public static BunTableController Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Indexes GameGrid directly with no range check, so x and y must lie inside the maximum grid.
    /// </summary>
    public GridCell GetCellByXy(int x, int y)
    {
        return gameLogic.GameGrid[x, y];
    }

    /// <summary>
    /// Keeps the first instance as the singleton. A later duplicate removes only this component
    /// with Destroy(this), not its GameObject, and returns before building pools. The pools are
    /// built here so that ShowGameTable can spawn frames and buns.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
        // The bun pool holds twice the largest grid, and InitBun is its init callback. Frames need
        // only one per cell.
        poolSpriteBun = new GameObjectPool(bunPrefab, (uint)(Const.MAX_COLS_COUNT * Const.MAX_ROWS_COUNT * 2), InitBun, true);
        poolSpriteFrame = new GameObjectPool(bunFramePrefab, (uint)(Const.MAX_COLS_COUNT * Const.MAX_ROWS_COUNT), null, true);
        poolEffectTypeA = new GameObjectPool(effectTypeA, 64, null, true);
        poolEffectTypeB = new GameObjectPool(effectType, 64, null, true);
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("buntable_start");
        // labelComboNiceGood must be assigned in the Inspector, or this line throws.
        labelCacheCombo = labelComboNiceGood.GetComponent<UILabel>();
    }

    /// <summary>
    /// Returns true only when no column has a destroy, drop or spawn tween running and every cell
    /// in the current size holds a bun that is not moving, not locked and of known type. A cell
    /// whose new bun is still flying has a bun but an Unknown type, so it keeps this false until
    /// AniNewBunCompleted stores the type.
    /// </summary>
    public bool IsQuieted()
    {
        for (int i = 0; i < Const.MAX_COLS_COUNT; i++)
        {
            if (needToMoveBunCount[i] > 0 || needToDestroyBunCount[i] > 0 || needToBronBunCount[i] > 0)
            {
                return false;
            }
        }
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                if (null == gameLogic.GameGrid[x, y].Bun || 
                    gameLogic.GameGrid[x, y].Bun.IsMoving || 
                    gameLogic.GameGrid[x, y].IsLocked ||
                    gameLogic.GameGrid[x,y].BunType == BunColour.BunTypeUnknown)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void DoEffectByStageClear(int nCount)
    {
        Debug.Log("DoEffectByStageClear");
    }

    /// <summary>
    /// Periodic tick started by InvokeRepeating, every 1/6 s after StartGameTable and every 1/3 s
    /// after a rebuild. It scans for matches, and on a settled board it applies a pending pause,
    /// resets the combo, gives the idle hint and rescues a board with no moves. It then checks the
    /// timer for game over.
    /// </summary>
    private void UpdateByCheckGameStatus()
    {
        try
        {
            // Only the playing and pause states are handled; rebuilding, clearing and every other
            // state skip the whole tick.
            if (LoadingController.gameStatus != PlayStatus.playing &&
                LoadingController.gameStatus != PlayStatus.pause)
            {
                return;
            }
            // Matches from swaps and from falling buns are found here on the next tick, not at the
            // moment of the swap. The null bun means the score labels of Match4, Match5 and cross
            // matches get no position.
            StartDestroyProcess(null, "update");
            if (IsQuieted())
            {
                // Hints, pause handling and rescue run only when
                // CheckTableBunTypesAndRepairTypes(false) returns true on a settled board.
                if (gameLogic.CheckTableBunTypesAndRepairTypes(false))
                {
                    // A pause asked for during play takes effect only here on a settled board: the
                    // status moves to pausing and every tween freezes.
                    if (LoadingController.gameStatus == PlayStatus.pause)
                    {
                        LoadingController.gameStatus = PlayStatus.pausing;
                        iTween.Pause();
                    }
                    
                    comboCount = 0;
                    // After MAX_AUTO_TIPTIME seconds with no input, one free hint is shown and the
                    // time becomes -1 so it is not repeated until new input stores a fresh time.
                    // Example: input at 10 s with a limit of 5 gives a hint on the first settled
                    // tick after 15 s.
                    if (fLastUserInputTime != -1 && ((Time.time - fLastUserInputTime) > Const.MAX_AUTO_TIPTIME))
                    {
                        fLastUserInputTime = -1;
                        PlayEffectByAutoHint();
                        LetsTipByCount(1, true);
                    }
                    else if (fLastUserInputTime == 0.0f)
                    {
                        fLastUserInputTime = Time.time;
                    }
                    if (LoadingController.gameStatus == PlayStatus.playing)
                    {
                        // With no swap available, an existing random-type bun counts as the way
                        // out, and the loop keeps the last one found in x-then-y order.
                        SpriteBun oneTip = gameLogic.GetOneTipFast();
                        if (null == oneTip)
                        {
                            for (int x = 0; x < normalGridColumnCount; x++)
                            {
                                for (int y = 0; y < normalGridRowCount; y++)
                                {
                                    if (gameLogic.GameGrid[x, y].Bun.IsRandType)
                                    {
                                        oneTip = gameLogic.GameGrid[x, y].Bun;
                                    }
                                }
                            }
                            // Otherwise one random cell becomes a Randing bun. The integer
                            // Random.Range excludes its upper bound, so xx and yy stay inside the
                            // board.
                            if (null == oneTip)
                            {
                                int xx = Random.Range(0, normalGridColumnCount);
                                int yy = Random.Range(0, normalGridRowCount);
                                gameLogic.GameGrid[xx, yy].Bun.SetRandType(RandType.Randing, gameLogic.GameSizeDefine.bunTypeCount);
                            }
                        }
                    }
                }
            }
            // Time out: the music stops, the repeating tick is cancelled, frame blinking stops,
            // and coroutines and tweens are halted before GameLevelController handles game over.
            if (UserDataController.Instance.TimeRemainLength <= 0)
            {
                GameLevelController.Instance.StopMusic();
                PlayEffectByGameOverBegin();
                CancelInvoke("UpdateByCheckGameStatus");
                for (int x = 0; x < normalGridColumnCount; x++)
                {
                    for (int y = 0; y < normalGridRowCount; y++)
                    {
                        SpriteBunFrame frame = gameLogic.GameGrid[x, y].Frame;
                        if (null != frame)
                        {
                            frame.StopBlinkFrame(true);
                        }
                    }
                }
                StopAllCoroutines();
                iTween.Stop();
                GameLevelController.Instance.OnGameOver();
            }
        }
        catch (System.Exception)
        {
        }
        
    }

    /// <summary>
    /// Plays the pre-rebuild sound, waits one second and then starts ReloadGameTable.
    /// </summary>
    private IEnumerator WaitForGotoReloadGameTable()
    {
        PlayEffectByPreReBuild();
        yield return new WaitForSeconds(1.0f);
        ReloadGameTable();
    }
    
    // Update is called once per frame
    void Update()
    {
        try
        {
            // Asked every frame. Once the status is clear, the tick, combo label, music,
            // coroutines and tweens are all stopped before OnGameStageClear.
            UserDataController.Instance.CheckGameIsLevelCompleted();
            if (LoadingController.gameStatus == PlayStatus.clear)
            {
                CancelInvoke("UpdateByCheckGameStatus");
                labelCacheCombo.gameObject.SetActive(false);
                GameLevelController.Instance.StopMusic();
                StopAllCoroutines();
                iTween.Stop();
                GameLevelController.Instance.OnGameStageClear();
            }
            float fCurrentTime = Time.time;
            if (LoadingController.gameStatus == PlayStatus.playing ||
                LoadingController.gameStatus == PlayStatus.pause ||
                LoadingController.gameStatus == PlayStatus.pausing)
            {
                // The loop variable y is not used inside, so each column is refilled and reordered
                // once per row count each frame. After the first pass the top cells already hold
                // flying buns, so later passes create nothing and only run
                // AnimationReOrderGameTable again.
                for (int y = normalGridRowCount - 1; y >= 0; y--)
                {
                    for (int x = 0; x < normalGridColumnCount; x++)
                    {
                        CheckAndBronNewBunWithColumn(x);
                    }
                }
            }
            if (LoadingController.gameStatus == PlayStatus.playing)
            {
                // Phones read Input.touches; every other platform uses the Fire1 button and the
                // mouse position, with finger slot 0.
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    foreach (Touch touch in Input.touches)
                    {
                        // Any touch stops the hint pulse and restores the hint bun at
                        // currentTipIndex to normal scale, because hint candidates share the
                        // selection array.
                        StopCoroutine("TipOneTime");
                        iTween.StopByName("Tip");
                        if (lastSelectedBunByFinger != null && null != lastSelectedBunByFinger[currentTipIndex % lastSelectedBunByFinger.Length])
                        {
                            lastSelectedBunByFinger[currentTipIndex % lastSelectedBunByFinger.Length].gameObject.transform.localScale = normalScaleVector3;
                            lastSelectedBunByFinger[currentTipIndex % lastSelectedBunByFinger.Length].StopBlinkFrame();
                        }
                        currentTipIndex = 0;

                        int nFinger = touch.fingerId;
                        // Finger IDs at or above MAX_FINGER_COUNT have no slot and are ignored.
                        if (nFinger >= Const.MAX_FINGER_COUNT)
                        {
                            continue;
                        }
                        switch (touch.phase)
                        {
                            // Touch down. With nothing selected, the bun is selected. An adjacent
                            // bun is tried as a swap, and the selection clears only if
                            // HitTestByTwoBun accepts it. A non-adjacent bun takes over the
                            // selection once 0.15 s have passed since the last selection.
                            case TouchPhase.Began:
                                comboCount = 0;
                                fLastUserInputTime = Time.time;
                                SpriteBun bunCurrent = FindOneBunWithPosition(touch.position);
                                if (null != bunCurrent && !bunCurrent.IsMoving)
                                {
                                    if (null != lastSelectedBunByFinger[nFinger])
                                    {
                                        if (bunCurrent != lastSelectedBunByFinger[nFinger])
                                        {
                                            if (NeedToTestByDoubleBun(bunCurrent, lastSelectedBunByFinger[nFinger]))
                                            {
                                                if (HitTestByTwoBun(lastSelectedBunByFinger[nFinger], bunCurrent))
                                                {
                                                    lastSelectedBunByFinger[nFinger].StopBlinkFrame();
                                                    lastSelectedBunByFinger[nFinger] = null;
                                                }
                                            }
                                            else if (fCurrentTime - lastSelectedTimeByFinger[nFinger] >= timeByTapDelay)
                                            {
                                                lastSelectedBunByFinger[nFinger].StopBlinkFrame();
                                                lastSelectedBunByFinger[nFinger] = bunCurrent;
                                                PlayEffectBySelected();
                                                lastSelectedBunByFinger[nFinger].StartBlinkFrame();
                                                lastSelectedTimeByFinger[nFinger] = fCurrentTime;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        lastSelectedBunByFinger[nFinger] = bunCurrent;
                                        PlayEffectBySelected();
                                        lastSelectedBunByFinger[nFinger].StartBlinkFrame();
                                        lastSelectedTimeByFinger[nFinger] = fCurrentTime;
                                    }
                                }
                                break;
                            // Drag. Moving onto an adjacent bun always tries the swap and clears
                            // the selection, so one swipe swaps at most once. Moving onto a
                            // non-adjacent bun moves the selection with no delay, while selecting
                            // from nothing still waits for the tap delay.
                            case TouchPhase.Moved:
                                Debug.Log("update.Moved");
                                comboCount = 0;
                                fLastUserInputTime = Time.time;
                                SpriteBun bunCurrentMoved = FindOneBunWithPosition(touch.position);
                                if (null != bunCurrentMoved && !bunCurrentMoved.IsMoving)
                                {
                                    // Any drag over a bun ends the first-level guide.
                                    HideEducation();
                                    if (null != lastSelectedBunByFinger[nFinger])
                                    {
                                        if (bunCurrentMoved != lastSelectedBunByFinger[nFinger])
                                        {
                                            if (NeedToTestByDoubleBun(bunCurrentMoved, lastSelectedBunByFinger[nFinger]))
                                            {
                                                HitTestByTwoBun(lastSelectedBunByFinger[nFinger], bunCurrentMoved);
                                                if (lastSelectedBunByFinger[nFinger] != null)
                                                {
                                                    lastSelectedBunByFinger[nFinger].StopBlinkFrame();
                                                }
                                                lastSelectedBunByFinger[nFinger] = null;
                                            }
                                            else
                                            {
                                                lastSelectedBunByFinger[nFinger].StopBlinkFrame();
                                                lastSelectedBunByFinger[nFinger] = bunCurrentMoved;
                                                PlayEffectBySelected();
                                                lastSelectedBunByFinger[nFinger].StartBlinkFrame();
                                            }
                                        }
                                    }
                                    else if (fCurrentTime - lastSelectedTimeByFinger[nFinger] >= timeByTapDelay)
                                    {
                                        lastSelectedBunByFinger[nFinger] = bunCurrentMoved;
                                        PlayEffectBySelected();
                                        lastSelectedBunByFinger[nFinger].StartBlinkFrame();
                                    }
                                }
                                break;
                            // Lift. With a single touch, lifting on the selected bun at least 0.15
                            // s after it was selected deselects it, so a second tap on the same
                            // bun clears it. With several touches, this finger's selection is
                            // simply dropped.
                            case TouchPhase.Ended:
                            case TouchPhase.Canceled:
                                comboCount = 0;
                                fLastUserInputTime = Time.time;
                                if (Input.touches.Length == 1)
                                {
                                    if (null != lastSelectedBunByFinger[nFinger])
                                    {
                                        SpriteBun bunCurrentUp = FindOneBunWithPosition(touch.position);
                                        if (bunCurrentUp == lastSelectedBunByFinger[nFinger] && fCurrentTime - lastSelectedTimeByFinger[nFinger] >= timeByTapDelay)
                                        {
                                            Debug.Log("M<><>");
                                            lastSelectedBunByFinger[nFinger].StopBlinkFrame();
                                            lastSelectedBunByFinger[nFinger] = null;
                                            lastSelectedTimeByFinger[nFinger] = fCurrentTime;
                                        }
                                    }
                                } 
                                else
                                {
                                    if (null != lastSelectedBunByFinger[nFinger])
                                    {
                                        lastSelectedBunByFinger[nFinger].StopBlinkFrame();
                                        lastSelectedBunByFinger[nFinger] = null;
                                    }
                                }

                                // Finger 0's selection is blinked again after any lift, because
                                // other fingers may have stopped a shared frame blink.
                                if (null != lastSelectedBunByFinger[0])
                                {
                                    lastSelectedBunByFinger[0].StartBlinkFrame();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (Input.GetButtonDown("Fire1"))
                {
                    iTween.StopByName("Tip");

                    if (currentTipIndex > 0 && null != lastSelectedBunByFinger[currentTipIndex % lastSelectedBunByFinger.Length])
                    {
                        lastSelectedBunByFinger[currentTipIndex % lastSelectedBunByFinger.Length].gameObject.transform.localScale = normalScaleVector3;
                        lastSelectedBunByFinger[currentTipIndex % lastSelectedBunByFinger.Length].StopBlinkFrame();
                    }
                    currentTipIndex = 0;

                    fLastUserInputTime = Time.time;
                    SpriteBun bunCurrentDown = FindOneBunWithPosition(Input.mousePosition);
                    if (null != bunCurrentDown && !bunCurrentDown.IsMoving)
                    {
                        if (null != lastSelectedBunByFinger[0])
                        {
                            if (bunCurrentDown != lastSelectedBunByFinger[0])
                            {
                                if (NeedToTestByDoubleBun(bunCurrentDown, lastSelectedBunByFinger[0]))
                                {
                                    HitTestByTwoBun(lastSelectedBunByFinger[0], bunCurrentDown);
                                    lastSelectedBunByFinger[0].StopBlinkFrame();
                                    lastSelectedBunByFinger[0] = null;
                                }
                                else if (fCurrentTime - lastSelectedTimeByFinger[0] >= timeByTapDelay)
                                {
                                    lastSelectedBunByFinger[0].StopBlinkFrame();
                                    lastSelectedBunByFinger[0] = bunCurrentDown;
                                    PlayEffectBySelected();
                                    lastSelectedBunByFinger[0].StartBlinkFrame();
                                    lastSelectedTimeByFinger[0] = fCurrentTime;
                                }
                            }
                        }
                        else
                        {
                            lastSelectedBunByFinger[0] = bunCurrentDown;
                            PlayEffectBySelected();
                            lastSelectedBunByFinger[0].StartBlinkFrame();
                            lastSelectedTimeByFinger[0] = fCurrentTime;
                        }
                    }
                }
                else if (Input.GetButton("Fire1"))
                {
                    fLastUserInputTime = Time.time;
                    SpriteBun bunCurrentDown = FindOneBunWithPosition(Input.mousePosition);
                    if (null != bunCurrentDown)
                    {
                        HideEducation();
                        if (!bunCurrentDown.IsMoving)
                        {
                            if (null != lastSelectedBunByFinger[0])
                            {
                                if (bunCurrentDown != lastSelectedBunByFinger[0])
                                {
                                    if (NeedToTestByDoubleBun(bunCurrentDown, lastSelectedBunByFinger[0]))
                                    {
                                        HitTestByTwoBun(lastSelectedBunByFinger[0], bunCurrentDown);
                                        lastSelectedBunByFinger[0].StopBlinkFrame();
                                        lastSelectedBunByFinger[0] = null;
                                    }
                                    else
                                    {
                                        lastSelectedBunByFinger[0].StopBlinkFrame();
                                        lastSelectedBunByFinger[0] = bunCurrentDown;
                                        PlayEffectBySelected();
                                        lastSelectedBunByFinger[0].StartBlinkFrame();
                                    }
                                }
                            }
                            else if (fCurrentTime - lastSelectedTimeByFinger[0] >= timeByTapDelay)
                            {
                                lastSelectedBunByFinger[0] = bunCurrentDown;
                                PlayEffectBySelected();
                                lastSelectedBunByFinger[0].StartBlinkFrame();
                            }
                        }
                    }
                }
                else if (Input.GetButtonUp("Fire1"))
                {
                    fLastUserInputTime = Time.time;
                    if (null != lastSelectedBunByFinger[0])
                    {
                        SpriteBun bunCurrentDown = FindOneBunWithPosition(Input.mousePosition);
                        if (bunCurrentDown == lastSelectedBunByFinger[0] && fCurrentTime - lastSelectedTimeByFinger[0] >= timeByTapDelay)
                        {
                            lastSelectedBunByFinger[0].StopBlinkFrame();
                            lastSelectedBunByFinger[0] = null;
                            lastSelectedTimeByFinger[0] = fCurrentTime;
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Ends the first-level guide once: it stores Educated=yes in PlayerPrefs and destroys the
    /// finger and guide objects. StopAllCoroutines also stops every pending coroutine on this
    /// component, such as delayed drops and spawns, and iTween.Stop halts all running tweens.
    /// </summary>
    public void HideEducation()
    {
        if (isEducation)
        {
            try
            {
                PlayerPrefs.SetString("Educated", "yes");
                StopAllCoroutines();
                iTween.Stop();
                DestroyImmediate(BunLabelBarController.Instance.fingerPrefab);
                DestroyImmediate(BunLabelBarController.Instance.guidTipPrefab);
            }
            catch (System.Exception e)
            {
                Debug.Log("HideEducation" + e.Message.ToString());
            }
            isEducation = false;
        }
    }



    /// <summary>
    /// True only for orthogonal neighbours that both have cells. Example: (3,4) and (3,5) pass,
    /// while (3,4) and (4,5) are diagonal and fail.
    /// </summary>
    private bool NeedToTestByDoubleBun(SpriteBun ba, SpriteBun bb)
    {
        if (null == ba || null == bb)
        {
            return false;
        }
        if (ba.Cell == null || bb.Cell == null)
        {
            return false;
        }
        if (ba.Cell.x == bb.Cell.x && Mathf.Abs(ba.Cell.y - bb.Cell.y) == 1)
        {
            return true;
        }
        if (ba.Cell.y == bb.Cell.y && Mathf.Abs(ba.Cell.x - bb.Cell.x) == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Casts a ray from the screen point through GameCamera, limited to that camera's culling mask,
    /// and returns the SpriteBun on the nearest collider hit. A hit on an object without SpriteBun,
    /// or no hit at all, returns null.
    /// </summary>
    private SpriteBun FindOneBunWithPosition(Vector2 pos)
    {
        if (null == myFrontCamera)
        {
            GameObject goCamera = GameObject.Find("Camera-UIRoot3D-Front");
            if (null != goCamera)
            {
                myFrontCamera = goCamera.GetComponent<Camera>();
            }
        }

        RaycastHit hit = new RaycastHit();

        Ray ray = GameLevelController.Instance.GameCamera.ScreenPointToRay(pos);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, GameLevelController.Instance.GameCamera.cullingMask))
        {
            return hit.transform.GetComponent<SpriteBun>();
        }
        return null;
    }

    /// <summary>
    /// Rejects the same bun, null buns or cells, unknown types, moving buns and locked cells. Any
    /// other pair plays the switch sound and stops both blinks, and it then reaches
    /// MatchTestBothBun only if the two are orthogonal neighbours.
    /// </summary>
    private bool HitTestByTwoBun(SpriteBun a, SpriteBun b)
    {
        if (a == b)
        {
            return false;
        }
        if (null == a || null == b)
        {
            return false;
        }
        if (a.Cell == null || b.Cell == null)
        {
            return false;
        }
        if (a.Cell.BunType == BunColour.BunTypeUnknown ||
            b.Cell.BunType == BunColour.BunTypeUnknown)
        {
            return false;
        }
        if (a.IsMoving || b.IsMoving)
        {
            return false;
        }
        if (gameLogic.IsLockedCellByXY(a.Cell.x, a.Cell.y) ||
            gameLogic.IsLockedCellByXY(b.Cell.x, b.Cell.y))
        {
            return false;
        }

        PlayEffectBySwitch();
        a.StopBlinkFrame();
        b.StopBlinkFrame();

        if ((a.Cell.x == b.Cell.x && Mathf.Abs(a.Cell.y - b.Cell.y) == 1) || (a.Cell.y == b.Cell.y && Mathf.Abs(a.Cell.x - b.Cell.x) == 1))
        {

            return MatchTestBothBun(a, b);
        }
        return false;
    }

    /// <summary>
    /// Converts a world position to screen space for the floating score label. Scores made while
    /// the status is clearing are flagged doubled and shake the screen.
    /// </summary>
    private void AddScoreLabelWithBunObjectPosition(Vector3 pos, int score)
    {
        pos = GameLevelController.Instance.GameCamera.WorldToScreenPoint(pos);
        UserDataController.Instance.UpdateScoreInfo();
        bool bDoubled = false;
        if (LoadingController.gameStatus == PlayStatus.clearing)
        {
            bDoubled = true;
        }
        BunLabelBarController.Instance.AddScoreLabel(pos, score, comboCount, bDoubled);
        // Each call adds one combo step. The first match in a chain shows nothing, the second
        // punches the screen, and from the third (comboCount 2) the COMBO+n tip also appears.
        if (comboCount > 0)
        {
            PlayEffectByPunchScreen();
            DisplayNiceGoodComboLabel(comboCount, bDoubled);
        }
        comboCount++;

        if (LoadingController.gameStatus == PlayStatus.clearing)
        {
            PlayEffectByShakeScreen();
        }
    }

    /// <summary>
    /// Fires a random-type bun in play that is not moving, and counts as user input. Randing clears
    /// every bun of its colour and multiplies by EFFECT5_SCORE_MULTIPLE. RandCombo8 clears three
    /// columns, RandCombo12 clears three columns plus its row, and both use SPECIAL_SCORE_MULTIPLE.
    /// </summary>
    public void OnBunHit(SpriteBun bun)
    {
        Debug.Log("OnBunHit");
        if (LoadingController.gameStatus != PlayStatus.playing || !bun.IsRandType || bun.IsMoving)
        {
            return;
        }
        fLastUserInputTime = Time.time;
        PlayEffectByRandBomb();
        Vector3 pos = bun.transform.position;
        // Example: a Randing bun whose colour has 9 idle buns gives addScore = 9 ×
        // EFFECT5_SCORE_MULTIPLE, which is passed on as the bun count.
        int addScore = 0;
        if (bun.MyRandType.Equals(RandType.Randing))
        {
            Debug.Log("Randing");
            addScore = GetFiveBombo(bun) * Const.EFFECT5_SCORE_MULTIPLE;
        }
        if (bun.MyRandType.Equals(RandType.RandCombo8))
        {
            addScore = GetCombo8Bombo(bun) * Const.SPECIAL_SCORE_MULTIPLE;
        }
        if (bun.MyRandType.Equals(RandType.RandCombo12))
        {
            addScore = GetCombo12Bombo(bun) * Const.SPECIAL_SCORE_MULTIPLE;
        }

        // The bun has already been scheduled for destruction by its own blast, since it lies in
        // its colour, column or row. RandStop ends its random state.
        bun.SetRandType(RandType.RandStop);
        isHasRandType = false;
        int score = UserDataController.Instance.AddScoreByBunCount(addScore, comboCount, false);
        // A zero position only skips the label; the score has already been added.
        if (pos != Vector3.zero) {
            AddScoreLabelWithBunObjectPosition(pos, score);
        }
    }

    /// <summary>
    /// Destroys every idle bun whose bunType equals the fired bun's and returns how many were
    /// started.
    /// </summary>
    public int GetFiveBombo(SpriteBun bun)
    {
        int nCount = 0;
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                SpriteBun me = gameLogic.GameGrid[x, y].Bun;
                if (null != me && !me.IsMoving)
                {
                    if (me.bunType == bun.bunType)
                    {

                        // EffectEmitter runs before IsMoving is set, because it acts only on idle
                        // buns. This lets an explode or cross bun of this colour set off its own
                        // blast.
                        me.StartBlinkFrame();
                        EffectEmitter(me);
                        needToDestroyBunCount[me.Cell.x]++;
                        // Each cleared bun also gets an unpooled copy of the Explosion 12 resource
                        // at its position.
                        GameObject effectExplodeEff12 = Resources.Load("Explosion 12") as GameObject;
                        GameObject gef = (GameObject)GameObject.Instantiate(effectExplodeEff12);
                        gef.transform.position = me.transform.position;
                        gef.transform.localScale = this.transform.localScale;
                        gef.SetActive(true);

                        me.IsMoving = true;
                        // The fired bun is enlarged 1.25 times and starts shrinking only after
                        // 0.35 s, so it is the last of its colour to vanish.
                        if (bun == me)
                        {
                            me.transform.localScale = new Vector3(normalScaleVector3.x * 1.25f, normalScaleVector3.y * 1.25f, normalScaleVector3.z);
                            StartCoroutine(AniDestroyBunDelay(me, 0.35f, 0.001f, timeByRemoveBun));
                        }
                        else
                        {
                            AniDestroyBun(me, 0.001f, timeByRemoveBun);
                        }
                        nCount++;
                    }
                }
            }
        }

        return nCount;
    }

    /// <summary>
    /// Picks three columns two apart, going right when there is room and left otherwise. With 10
    /// columns: x=3 gives 3, 5 and 7; x=7 gives 7, 9 and 5; x=8 gives 8, 6 and 4.
    /// </summary>
    public int GetCombo8Bombo(SpriteBun bun)
    {
        int x = bun.Cell.x;
        int x2 = -1; int x3 = -1;
        if (x + 2 < normalGridColumnCount)
        {
            x2 = x + 2;
            if (x + 4 < normalGridColumnCount)
            {
                x3 = x + 4;
            }
            else
            {
                x3 = x - 2;
            }
        }
        else
        {
            x2 = x - 2;
            if (x - 4 >= 0)
            {
                x3 = x - 4;
            }
        }
        int nRet = 0;
        nRet += GetColumnBombo(x);
        nRet += GetColumnBombo(x2);
        nRet += GetColumnBombo(x3);
        return nRet;
    }

    /// <summary>
    /// Same column choice as GetCombo8Bombo, plus the whole row of the fired bun.
    /// </summary>
    public int GetCombo12Bombo(SpriteBun bun)
    {
        int x = bun.Cell.x; int y = bun.Cell.y;
        int x2 = 0; int x3 = 0;
        if (x + 2 < normalGridColumnCount)
        {
            x2 = x + 2;
            if (x + 4 < normalGridColumnCount)
            {
                x3 = x + 4;
            }
            else
            {
                x3 = x - 2;
            }
        }
        else
        {
            x2 = x - 2;
            if (x - 4 >= 0)
            {
                x3 = x - 4;
            }
        }
        int nRet = 0;
        nRet += GetColumnBombo(x);
        nRet += GetColumnBombo(x2);
        nRet += GetColumnBombo(x3);
        nRet += GetRowBombo(y);
        return nRet;
    }

    /// <summary>
    /// Starts destroying every idle bun in the column. Negative column IDs are skipped, and so are
    /// moving buns, so overlapping blasts never count a bun twice. Specials in the column are not
    /// passed to EffectEmitter.
    /// </summary>
    public int GetColumnBombo(int colId)
    {
        int nCount = 0;
        if (colId >= 0)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                SpriteBun me = gameLogic.GameGrid[colId, y].Bun;
                if (null != me && !me.IsMoving)
                {
                    me.StartBlinkFrame();
                    needToDestroyBunCount[me.Cell.x]++;
                    me.IsMoving = true;
                    AniDestroyBun(me, 0.001f, timeByRemoveBun);
                    nCount++;
                }
            }
        }
        return nCount;
    }

    /// <summary>
    /// Row version of GetColumnBombo with the same rules.
    /// </summary>
    public int GetRowBombo(int rowId)
    {
        int nCount = 0;
        if (rowId >= 0)
        {
            for (int x = 0; x < normalGridColumnCount; x++)
            {
                SpriteBun me = gameLogic.GameGrid[x, rowId].Bun;
                if (null != me && !me.IsMoving)
                {
                    me.StartBlinkFrame();
                    needToDestroyBunCount[me.Cell.x]++;
                    me.IsMoving = true;
                    AniDestroyBun(me, 0.001f, timeByRemoveBun);
                    nCount++;
                }
            }
        }
        return nCount;
    }

    /// <summary>
    /// Loads the level size into the shared statics, clears selections and computes the world
    /// centre of every cell. Example on a 640x960 screen with 60-pixel cells and 10 columns: the
    /// scale is 1, posLeft is (640-600)/2+30 = 50, and columns are centred at 50, 110 and so on up
    /// to 590 pixels.
    /// </summary>
    public void SetGameTableSize(GameSizeItem curSize)
    {
        gameLogic.GameSizeDefine = curSize;

        for (int i = 0; i < Const.MAX_FINGER_COUNT; i++)
        {
            lastSelectedBunByFinger[i] = null;
        }
        normalGridWidth = curSize.gridWidth;
        normalGridColumnCount = curSize.columns;
        normalGridRowCount = curSize.rows;
        normalBunTypeCount = curSize.bunTypeCount;
        // normalScale keeps the height ratio to the 960-pixel reference, for example 1.333 on a
        // screen 1280 pixels tall.
        normalScale = Screen.width / normalScreenWidth;
        normalScale = Screen.height / normalScreenHeight;
        posLeft = (Screen.width - normalGridWidth * normalGridColumnCount * normalScale) / 2 + normalGridWidth * normalScale / 2;
        // The first row sits half a cell above the board bottom that GameLevelController gives in
        // reference pixels.
        posBottom = normalGridWidth * normalScale / 2 + GameLevelController.Instance.normalBoardBottomPos * normalScale;

        normalScaleVector3 = new Vector3(curSize.bunScale, curSize.bunScale, curSize.bunScale);
        
        // Pooled particle sizes become the template sizes times 0.0001.
        scaleByParticles = 0.0001f;
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                float fScreenX = posLeft + x * normalGridWidth * normalScale;
                float fScreenY = posBottom + y * normalGridWidth * normalScale;
                // Screen pixels become world points at this object's depth. CreateNewBun and
                // CreateNewFrame then use the x and y of these points as local positions.
                GridPos[x, y] = GameLevelController.Instance.GameCamera.ScreenToWorldPoint(new Vector3(fScreenX, fScreenY, this.gameObject.transform.position.z));
            }
        }
    }

    /// <summary>
    /// Pool callback that clears a bun's moving flag, cell and swap partner, stops a frame's blink
    /// and then deactivates the object.
    /// </summary>
    private void DisableGameObject(GameObject go)
    {

        SpriteBun bun = go.GetComponent<SpriteBun>();
        SpriteBunFrame frame = go.GetComponent<SpriteBunFrame>();
        if (null != bun)
        {
            bun.IsMoving = false;
            bun.Cell = null;
            bun.TargetBun = null;
        }
        if (null != frame)
        {
            frame.StopBlinkFrame(false);
        }
        go.SetActive(false);
    }

    /// <summary>
    /// Resets the board for a new game. Every bun and frame goes back to its pool, each cell is
    /// cleared and unlocked, and pooled objects are deactivated. The counters and tap times are
    /// zeroed, fresh types are generated, and one frame is spawned per cell. Buns are spawned later
    /// by StartGameTable.
    /// </summary>
    public void ShowGameTable()
    {
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                if (null != gameLogic.GameGrid[x, y].Bun)
                {
                    gameLogic.GameGrid[x, y].Bun.IsMoving = false;
                    gameLogic.GameGrid[x, y].Bun.Effect = BunEffect.Normal;
                    DestroyBun(gameLogic.GameGrid[x, y].Bun);
                }
                if (null != gameLogic.GameGrid[x, y].Frame)
                {
                    gameLogic.GameGrid[x, y].Frame.StopBlinkFrame(true);
                    DestroyFrame(gameLogic.GameGrid[x, y].Frame);
                }
                gameLogic.GameGrid[x, y].Frame = null;
                gameLogic.GameGrid[x, y].BunType = BunColour.BunTypeUnknown;
                gameLogic.GameGrid[x, y].IsLocked = false;
            }
        }
        poolSpriteBun.ForEach(DisableGameObject, false);
        poolSpriteFrame.ForEach(DisableGameObject, false);
        poolEffectTypeA.ForEach(DisableGameObject, false);
        poolEffectTypeB.ForEach(DisableGameObject, false);

        for (int i = 0; i < Const.MAX_COLS_COUNT; i++)
        {
            needToMoveBunCount[i] = needToDestroyBunCount[i] = needToBronBunCount[i] = 0;
        }
        for (int i = 0; i < Const.MAX_FINGER_COUNT; i++)
        {
            lastSelectedTimeByFinger[i] = 0;
        }
        // Cell types are generated here, before any bun exists, and CreateBunWithLineNumber later
        // copies them onto the sprites.
        gameLogic.InitTableBunTypes();
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                GameObject objFrame = CreateNewFrameWithGridXY(x, y);
                objFrame.transform.localScale = normalScaleVector3;
            }
        }
    }

    /// <summary>
    /// Fills the board from the top down: row y appears after 0.1 × (rows - y) seconds, so with 12
    /// rows the top row appears at 0.1 s and row 0 at 1.2 s. LoadTableToFullScreen runs after the
    /// same 1.2 s.
    /// </summary>
    public void StartGameTable()
    {
        for(int i = normalGridRowCount - 1; i >= 0; i--)
        {
            StartCoroutine(CreateBunWithLineNumber(i));
        }
        StartCoroutine(LoadTableToFullScreenWithDelay());
        // Adds three seconds of grace before the idle hint can fire.
        fLastUserInputTime = Time.time + 3.0f;
        // First tick after 0.08 s, then every 1/6 s.
        InvokeRepeating("UpdateByCheckGameStatus", 0.08f, 0.16666667f);
        setEffectCount();
    }
    int effectCount = 0;
    /// <summary>
    /// Sets the special-bun budget for this level in LoadingController.effectCount and zeroes this
    /// game's count. Listed levels (1-based) get 1, 2 or 3 by mode. Other levels get a random
    /// budget: Random.Range(1, 2) is always 1, (2, 4) is 2 or 3, and (3, 5) is 3 or 4.
    /// </summary>
    void setEffectCount()
    {
        effectCount = 0;
        switch (UserDataController.Instance.CurrentGameLevel+1) {
            
        case 12:
        case 23:
        case 34:
        case 45:
        case 56:
        case 67:
        case 78:
        case 89:
        case 95:  
        case 105:
        case 115:
            if (LoadingController.paramInt == 0)
            {
                LoadingController.effectCount = 1;
            }
            else if (LoadingController.paramInt == 1)
            {
                LoadingController.effectCount = 2;
            }
            else if (LoadingController.paramInt == 2)
            {
                LoadingController.effectCount = 3;
            }
            break;
            default:
                	if (LoadingController.paramInt == 0)
                    {
                        LoadingController.effectCount = Random.Range(1, 2);
                    }
                    else if (LoadingController.paramInt == 1)
                    {
                        LoadingController.effectCount = Random.Range(2, 4);
                    }
                    else if (LoadingController.paramInt == 2)
                    {
                        LoadingController.effectCount = Random.Range(3, 5);
                    }
                    break;
        }
    }

    /// <summary>
    /// One rebuild step every 1/30 s. It stops the cell's frame blink, clears its random state,
    /// shows its new type and unlocks it. After the last cell it stops itself, resets the rotation,
    /// hides the label, resumes tweens, restarts the tick at 1/3 s, clears selections and sets the
    /// status to playing.
    /// </summary>
    private void RebuildGameTableUpdate()
    {
        gameLogic.GameGrid[nReBuildX, nReBuildY].Frame.StopBlinkFrame(true);
        int nColorId = (int)gameLogic.GameGrid[nReBuildX, nReBuildY].BunType;
        gameLogic.GameGrid[nReBuildX, nReBuildY].Bun.SetRandType(RandType.RandStop);
        gameLogic.GameGrid[nReBuildX, nReBuildY].Bun.SetBunTypeTo(nColorId);
        gameLogic.GameGrid[nReBuildX, nReBuildY].IsLocked = false;
        gameLogic.GameGrid[nReBuildX, nReBuildY].Bun.IsMoving = false;
        gameLogic.GameGrid[nReBuildX, nReBuildY].Bun.Effect = BunEffect.Normal;
        nReBuildX++;
        if (nReBuildX > normalGridColumnCount - 1)
        {
            nReBuildX = 0;
            nReBuildY++;
            if (nReBuildY > normalGridRowCount - 1)
            {
                CancelInvoke("RebuildGameTableUpdate");
                iTween.Stop(gameObject);
                gameObject.transform.localRotation = Quaternion.identity;
                if (null != labelRebuild)
                {
                    labelRebuild.SetActive(false);
                }
                iTween.Resume();
                CancelInvoke("UpdateByCheckGameStatus");
                InvokeRepeating("UpdateByCheckGameStatus", 0.0f, 0.33333334f);

                for (int i = 0; i < Const.MAX_FINGER_COUNT; i++)
                {
                    lastSelectedBunByFinger[i] = null;
                }

                LoadingController.gameStatus = PlayStatus.rebuilded;
                LoadingController.gameStatus = PlayStatus.playing;
            }
        }
        // Each step also queues a tween of every bun back to the saved scale after a 0.2 s delay,
        // so the board grows back while the cells are being rewritten.
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                iTween.ScaleTo(gameLogic.GameGrid[x, y].Bun.gameObject,
                                iTween.Hash("scale", loadGameTable,
                                "time", 0.3f,
                                "delay", 0.2f,
                                "oncompletetarget", gameLogic.GameGrid[x,y].Bun.gameObject));
            }
        }

    }

    /// <summary>
    /// Waits 0.4 s, saves the bun scale, shrinks every bun to zero over 0.3 s and then starts the
    /// stepwise rebuild.
    /// </summary>
    private IEnumerator PreReloadGameTable()
    {
        yield return new WaitForSeconds(0.4f);

        // The scale of the bun at (0,0) is taken as the normal scale for all buns.
        loadGameTable = gameLogic.GameGrid[0, 0].Bun.gameObject.transform.localScale;
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                iTween.ScaleTo(gameLogic.GameGrid[x, y].Bun.gameObject,
                            iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f),
                            "time", 0.3f,
                            "oncompletetarget", gameLogic.GameGrid[x, y].Bun.gameObject));
            }
        }
        nReBuildX = 0;
        nReBuildY = 0;
        

        float repeatTime = 0.033333335f;
        PlayEffectByTableRebuilding();
        GameLevelController.Instance.PlayMusicByModeAndLevel();
        // A 10-by-12 board has 120 steps at 1/30 s each, so the rebuild takes about 4 s after its
        // 0.2 s start delay.
        InvokeRepeating("RebuildGameTableUpdate", 0.2f, repeatTime);
    }

    /// <summary>
    /// Puts the game into the rebuilding state, which the status tick ignores, freezes tweens,
    /// shows the rebuild label and generates new types before the animated reload.
    /// </summary>
    public void ReloadGameTable()
    {
        LoadingController.gameStatus = PlayStatus.rebuilding;
        iTween.Pause();
        if (null != labelRebuild)
        {
            labelRebuild.SetActive(true);
        }
        gameLogic.InitTableBunTypes(true);
        StartCoroutine(PreReloadGameTable());
    }

    /// <summary>
    /// Calls OnGameTableLoaded at once and waits the time the bun rows need to appear.
    /// </summary>
    private IEnumerator LoadTableToFullScreenWithDelay()
    {
        GameLevelController.Instance.OnGameTableLoaded();
        yield return new WaitForSeconds(0.1f * normalGridRowCount);
        LoadTableToFullScreen();
    }

    /// <summary>
    /// Pauses the game through UserDataController, tries the guide and records the top two centre
    /// buns as the combo tip anchors. It needs the top two rows to exist; with 10 columns the
    /// centre is column 5.
    /// </summary>
    public void LoadTableToFullScreen()
    {
        UserDataController.Instance.SetGamePaused();
        if (count == 0)
        {
            count++;
        }

        StartEducation();
        isCheckedEdu = true;
        Vector3 bunTop1 = gameLogic.GameGrid[normalGridColumnCount / 2, normalGridRowCount - 1].Bun.gameObject.transform.position;
        Vector3 bunTop2 = gameLogic.GameGrid[normalGridColumnCount / 2, normalGridRowCount - 2].Bun.gameObject.transform.position;
        Debug.Log("C:" + (normalGridRowCount - 1) + ",Center:" + normalGridColumnCount / 2);

        bunTop = new Vector3(bunTop1.x, bunTop1.y, bunTop1.z);
        bunBottom = new Vector3(bunTop2.x, bunTop2.y, bunTop2.z);
    }

    /// <summary>
    /// Shows the guide only on level 0 in mode 0, and only when GetEduTipFast finds a move.
    /// isEducation stays false if the guide throws.
    /// </summary>
    public void StartEducation()
    {
        if (UserDataController.Instance.CurrentGameLevel == 0 && LoadingController.paramInt == 0)
        {
            SpriteBun oneTip1 = gameLogic.GetEduTipFast();
            if (null != oneTip1)
            {
                try
                {
                    Debug.Log("StartEducation");
                    BunLabelBarController.Instance.ShowStartGuid(oneTip1);
                    isEducation = true;
                }
                catch (System.Exception e)
                {
                    Debug.Log("StartEducation" + e.Message.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Spawns row y after its stagger delay, links each bun and cell both ways, shows the cell's
    /// pre-generated type and sets the normal scale.
    /// </summary>
    private IEnumerator CreateBunWithLineNumber(int y)
    {
        yield return new WaitForSeconds(0.1f * (normalGridRowCount - y));
        PlayEffectByNewBron();
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            GameObject objBun = CreateNewBunWithGridXY(x, y);
            SpriteBun script = objBun.GetComponent<SpriteBun>();
            script.IsMoving = false;
            script.Cell = gameLogic.GameGrid[x, y];
            gameLogic.GameGrid[x, y].Bun = script;
            script.SetBunTypeTo((int)gameLogic.GameGrid[x, y].BunType);
            gameLogic.GameGrid[x, y].IsLocked = false;

            gameLogic.GameGrid[x, y].Bun.transform.localScale = normalScaleVector3;
        }
    }

    /// <summary>
    /// Needs a frame in every cell of the current size.
    /// </summary>
    public void StopAllBlink()
    {
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                gameLogic.GameGrid[x, y].Frame.StopBlinkFrame(false);
            }
        }
    }

    /// <summary>
    /// Landing callback for a new bun. It clears the spawn counter and moving flag, and only now
    /// copies the bun's type into the cell, so matching and IsQuieted treat the cell as empty-typed
    /// until landing. It also plays the placed effect, spawns pooled effect B and counts the
    /// landing as activity for the idle hint.
    /// </summary>
    private IEnumerator AniNewBunCompleted(GameObject go)
    {
        SpriteBun script = go.GetComponent<SpriteBun>();
        int nX = script.Cell.x;
        needToBronBunCount[nX]--;
        script.IsMoving = false;
        script.Cell.BunType = (BunColour)script.bunType;
        script.StopBlinkFrame();

        script.PlayEffectByPlaced();
        GameObject goEffectReady = SpawnEffectWithGameObject(go, 0.498765f, poolEffectTypeB);
        SetArcadeParticleScaleAndColor(goEffectReady, effectType);

        yield return new WaitForSeconds(0.005f);

        fLastUserInputTime = Time.time;
    }

    /// <summary>
    /// After the stagger delay, flies a new bun linearly to its cell in timeForNewBunFly seconds,
    /// with AniNewBunCompleted called back on this object.
    /// </summary>
    private IEnumerator AniMoveNewBunToPosition(GameObject go, Vector3 pos, float delay)
    {
        yield return new WaitForSeconds(delay);
        SpriteBun script = go.GetComponent<SpriteBun>();
        script.PlayEffectByNewBron();
        Hashtable moveHash = new Hashtable();
        moveHash.Add("Time", timeForNewBunFly);
        moveHash.Add("LoopType", iTween.LoopType.none);
        moveHash.Add("EaseType", iTween.EaseType.linear);
        moveHash.Add("OnComplete", "AniNewBunCompleted");
        moveHash.Add("OnCompleteTarget", this.gameObject);
        moveHash.Add("OnCompleteParams", go);
        moveHash.Add("Position", pos);
        iTween.MoveTo(go, moveHash);
    }

    /// <summary>
    /// Refills a column from the top. The first loop counts the run of empty top cells; the second
    /// creates a bun for each, gives it a random colour below normalBunTypeCount and staggers its
    /// flight. Example with 3 empty cells: the top bun waits 0.07 s, the next 0.035 s and the
    /// lowest 0 s.
    /// </summary>
    private void CheckAndBronNewBunWithColumn(int x)
    {
        int nStartRemoveCount = 0;

        for (int y = normalGridRowCount - 1; y >= 0; y--)
        {
            if (gameLogic.GameGrid[x, y].BunType == BunColour.BunTypeUnknown && null == gameLogic.GameGrid[x, y].Bun)
            {
                nStartRemoveCount++;
            }
            else
            {
                break;
            }
        }

        int nRemove = 0;
        for (int y = normalGridRowCount - 1; y >= 0; y--)
        {
            if (gameLogic.GameGrid[x, y].BunType == BunColour.BunTypeUnknown && null == gameLogic.GameGrid[x, y].Bun)
            {
                GameObject objBun = CreateNewBunWithGridXY(x, y);
                SpriteBun script = objBun.GetComponent<SpriteBun>();
                // The bun is marked moving and its cell keeps an Unknown type until it lands.
                script.IsMoving = true;
                gameLogic.GameGrid[x, y].Bun = script;
                script.Cell = gameLogic.GameGrid[x, y];
                int nColor = Random.Range(0, normalBunTypeCount);
                script.SetBunTypeTo(nColor);
                Vector3 pos = objBun.transform.position;
                // The bun starts at depth -200 over its cell and flies along z to its place.
                objBun.transform.position = new Vector3(pos.x, pos.y, -200.0f);
                objBun.transform.localScale = normalScaleVector3;
                needToBronBunCount[x]++;
                nRemove++;

                SpecialBun(script);

                StartCoroutine(AniMoveNewBunToPosition(objBun, pos, timeForNewBunStep * (nStartRemoveCount - nRemove)));
            }
            else
            {
                break;
            }
        }
        // After spawning, buns with empty cells below them are dropped.
        AnimationReOrderGameTable(x);
    }

    /// <summary>
    /// Only in the last 60 seconds, and while this game's count has not passed the budget, can a
    /// new bun become special. Random.Range(1, 50) gives 1 to 49, so each of the four specials has
    /// a 1 in 49 chance. Example: with a budget of 1, specials can still appear at counts 0 and 1,
    /// so up to two appear.
    /// </summary>
    void SpecialBun(SpriteBun script)
    {
        if (UserDataController.Instance.TimeRemainLength <= 60.0f && effectCount <= LoadingController.effectCount)
        {
            int i = Random.Range(1, 50);
            Debug.Log("==============" + i);
            switch (i)
            {
                case 10:
                    MatchEffect4(script); effectCount++;
                    break;
                case 20:
                    MatchEffectT(script); effectCount++;
                    break;
                case 30:
                    script.SetRandType(RandType.RandCombo8);
                    gameLogic.GameGrid[script.Cell.x, script.Cell.y].IsLocked = false;effectCount++;
                    break;
                case 40:
                    script.SetRandType(RandType.Randing, gameLogic.GameSizeDefine.bunTypeCount);
                    gameLogic.GameGrid[script.Cell.x, script.Cell.y].IsLocked = false;effectCount++;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Drop-landing callback: clears the column's drop counter and the moving flag.
    /// </summary>
    private void AniMoveBunCompleted(GameObject go)
    {
        SpriteBun script = go.GetComponent<SpriteBun>();
        int nX = script.Cell.x;
        needToMoveBunCount[nX]--;
        script.IsMoving = false;
        script.StopBlinkFrame();
    }

    /// <summary>
    /// After its delay, moves a bun to pos with easeInOutQuint, with AniMoveBunCompleted called
    /// back.
    /// </summary>
    private IEnumerator AniMoveBunToPosition(SpriteBun go, Vector3 pos, float delay, float time)
    {
        yield return new WaitForSeconds(delay);
        Hashtable moveHash = new Hashtable();
        moveHash.Add("Time", time);
        moveHash.Add("LoopType", iTween.LoopType.none);
        moveHash.Add("EaseType", iTween.EaseType.easeInOutQuint);
        moveHash.Add("OnComplete", "AniMoveBunCompleted");
        moveHash.Add("OnCompleteTarget", this.gameObject);
        moveHash.Add("OnCompleteParams", go.gameObject);
        moveHash.Add("Position", pos);
        iTween.MoveTo(go.gameObject, moveHash);
    }

    /// <summary>
    /// Gravity for one column, used only while playing. For each empty cell from the bottom up, the
    /// first typed cell above it gives its bun, type and cell link, and the bun falls nMoveStep
    /// rows. Example: cells 0 and 1 are empty and cell 2 is typed, so that bun drops two rows in
    /// 0.245 s and the search continues from cell 1.
    /// </summary>
    private bool AnimationReOrderGameTable(int x)
    {
        if (LoadingController.gameStatus != PlayStatus.playing)
        {
            return false;
        }
        bool bRet = false;
        int nRemoveCount = 0;
        for (int y = 0; y < normalGridRowCount; y++)
        {
            if (gameLogic.GameGrid[x, y].BunType == BunColour.BunTypeUnknown && null == gameLogic.GameGrid[x, y].Bun)
            {
                for (int j = y; j < normalGridRowCount; j++)
                {
                    if (gameLogic.GameGrid[x, j].BunType != BunColour.BunTypeUnknown)
                    {
                        int nMoveStep = j - y;

                        SpriteBun me = gameLogic.GameGrid[x, j].Bun;
                        // A source bun that is still moving blocks this empty cell; break leaves
                        // it for a later call.
                        if (!me.IsMoving)
                        {

                            bRet = true;
                            me.StopBlinkFrame();
                            gameLogic.GameGrid[x, y].BunType = gameLogic.GameGrid[x, j].BunType;
                            gameLogic.GameGrid[x, y].Bun = me;
                            me.Cell = gameLogic.GameGrid[x, y];
                            gameLogic.GameGrid[x, j].BunType = BunColour.BunTypeUnknown;
                            gameLogic.GameGrid[x, j].Bun = null;
                            needToMoveBunCount[x]++;
                            me.IsMoving = true;
                            // The target takes its x and y from the destination frame and keeps
                            // the bun's own depth.
                            Vector3 pos = new Vector3(gameLogic.GameGrid[x, y].Frame.transform.position.x, gameLogic.GameGrid[x, y].Frame.transform.position.y, me.transform.position.z);
                            // Each bun moved in this call starts 0.015 s after the previous one.
                            StartCoroutine(AniMoveBunToPosition(me, pos, 0.015f * nRemoveCount, timeForDropBun * nMoveStep));
                            nRemoveCount++;
                        }
                        break;
                    }
                }
            }
        }
        return bRet;
    }

    /// <summary>
    /// Clears the cell's type, bun link and lock, resets the bun and sends it back to the pool
    /// through DestroyBun.
    /// </summary>
    private void RemoveBunSpriteAndDataFromGrid(SpriteBun bun)
    {
        gameLogic.GameGrid[bun.Cell.x, bun.Cell.y].BunType = BunColour.BunTypeUnknown;
        gameLogic.GameGrid[bun.Cell.x, bun.Cell.y].Bun = null;
        gameLogic.GameGrid[bun.Cell.x, bun.Cell.y].IsLocked = false;
        bun.Effect = BunEffect.Normal;
        bun.Cell = null;
        bun.IsMoving = false;
        DestroyBun(bun);
    }

    /// <summary>
    /// Callback when a destroy tween ends. A top-row bun is removed and its column refilled at
    /// once. Any other bun is removed, and its column drops only once no destroy is left pending in
    /// it, so a column hit by several blasts falls once.
    /// </summary>
    private void RemoveBunFromGridCompleted(GameObject go)
    {
        SpriteBun currentBun = go.GetComponent<SpriteBun>();
        int nX = currentBun.Cell.x;
        needToDestroyBunCount[nX]--;
        currentBun.StopBlinkFrame();

        if (normalGridRowCount - 1 == currentBun.Cell.y)
        {
            RemoveBunSpriteAndDataFromGrid(currentBun);
            CheckAndBronNewBunWithColumn(nX);
        }
        else
        {
            RemoveBunSpriteAndDataFromGrid(currentBun);
            if (needToDestroyBunCount[nX] <= 0)
            {
                AnimationReOrderGameTable(nX);
            }
        }
    }

    /// <summary>
    /// Same as RemoveBunFromGridCompleted, except that removing a top-row bun does not refill the
    /// column.
    /// </summary>
    private void RemoveBunAllFromGridCompleted(GameObject go)
    {
        SpriteBun currentBun = go.GetComponent<SpriteBun>();
        int nX = currentBun.Cell.x;
        needToDestroyBunCount[nX]--;
        currentBun.StopBlinkFrame();

        if (normalGridRowCount - 1 == currentBun.Cell.y)
        {
            RemoveBunSpriteAndDataFromGrid(currentBun);
        }
        else
        {
            RemoveBunSpriteAndDataFromGrid(currentBun);
            if (needToDestroyBunCount[nX] <= 0)
            {
                AnimationReOrderGameTable(nX);
            }
        }
    }

    /// <summary>
    /// Waits and then starts a normal destroy, so the bun stays large until its delay passes.
    /// </summary>
    private IEnumerator AniDestroyBunDelay(SpriteBun bun, float delay, float scale, float time)
    {
        yield return new WaitForSeconds(delay);
        AniDestroyBun(bun, scale, time);
    }

    /// <summary>
    /// Sets off the effect stored on an idle bun: Explode clears the 3x3 around it and Cross clears
    /// its row and column. Callers invoke it before marking the bun as moving.
    /// </summary>
    private void EffectEmitter(SpriteBun bun)
    {
        if (null != bun && !bun.IsMoving)
        {
            switch (bun.Effect)
            {
                case BunEffect.Explode:
                    EffectExplode(bun);
                    break;
                case BunEffect.Cross:
                    CrossingDismiss(bun);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Clamps the 3x3 square to the board and destroys every idle bun in it, the centre bun
    /// included. Example: a bun at (0,5) on a 10-by-12 board covers x 0 to 1 and y 4 to 6, which is
    /// six cells.
    /// </summary>
    private void EffectExplode(SpriteBun bun)
    {
        int mx1,mx2,my1,my2;
        mx2=((mx1=bun.Cell.x-1)<0)?0:mx1;
        mx1=((mx1=bun.Cell.x+1)>normalGridColumnCount-1)?normalGridColumnCount-1:mx1;
        my2=((my1=bun.Cell.y-1)<0)?0:my1;
        my1=((my1=bun.Cell.y+1)>normalGridRowCount-1)?normalGridRowCount-1:my1;
        EffectExplodeShow(bun);
        int nCount = 0;
        Vector3 pos = bun.transform.position;
        for (int x = mx2; x <= mx1 ; x++)
        {
            for (int y =my2; y <=my1; y++)
            {
                SpriteBun me = gameLogic.GameGrid[x, y].Bun;
                if (null != me && !me.IsMoving)
                {
                    me.StartBlinkFrame();
                    needToDestroyBunCount[me.Cell.x]++;
                    me.IsMoving = true;
                    AniDestroyBun(me, 0.001f, timeByRemoveBun);
                    nCount++;
                }
            }
        }
        PlayEffectByBombSquare();
        PlayEffectByDestroy(comboCount);
        // The score counts the buns cleared by the blast, and the label uses the exploding bun's
        // position.
        int score = UserDataController.Instance.AddScoreByBunCount(nCount, comboCount, false);
        if (pos != Vector3.zero) {
            AddScoreLabelWithBunObjectPosition(pos, score);
        }
    }

    /// <summary>
    /// Shows two unpooled effects, Explosion 16 and flare 26, at the bun's local position under its
    /// parent, on the bun's layer so that the same camera renders them.
    /// </summary>
    private void EffectExplodeShow(SpriteBun bun)
    {
        GameObject effectExplodeEff = Resources.Load("Explosion 16") as GameObject;
        GameObject gef = (GameObject)GameObject.Instantiate(effectExplodeEff);
        gef.transform.parent = bun.transform.parent;
        gef.transform.localPosition = bun.transform.localPosition;
        gef.transform.localScale = new Vector3(25.0f, 25.0f, 25.0f);
        gef.transform.localPosition = new Vector3(bun.transform.localPosition.x, bun.transform.localPosition.y, bun.transform.localPosition.z);
        gef.transform.localRotation = bun.transform.localRotation;
        SyvolinHelper.SetGameObjectLayerRecursively(gef, bun.gameObject.layer);
        SetParticlesActive(gef, true);

        GameObject effectExplodeEff2 = Resources.Load("flare 26") as GameObject;
        GameObject gef2 = (GameObject)GameObject.Instantiate(effectExplodeEff2);
        gef2.transform.parent = bun.transform.parent;
        gef2.transform.localPosition = bun.transform.localPosition;
        gef2.transform.localScale = new Vector3(50.0f, 50.0f, 50.0f);
        gef2.transform.localPosition = new Vector3(bun.transform.localPosition.x, bun.transform.localPosition.y, bun.transform.localPosition.z);
        gef2.transform.localRotation = bun.transform.localRotation;
        SyvolinHelper.SetGameObjectLayerRecursively(gef2, bun.gameObject.layer);
        SetParticlesActive(gef2, true);
    }

    /// <summary>
    /// Destroys every idle bun in the bun's column and then in its row. The centre is already
    /// moving after the column pass, so it counts once: on a full, idle 10-by-12 board that is 12 +
    /// 9 = 21 buns.
    /// </summary>
    internal void CrossingDismiss(SpriteBun bun)
    {
        EffectCrossShow(bun);
        int nX = bun.Cell.x, nY = bun.Cell.y;
        int nCount = 0;
        Vector3 pos = bun.transform.position;
        for (int y = 0; y < normalGridRowCount; y++)
        {
            SpriteBun me = gameLogic.GameGrid[nX, y].Bun;
            if (null != me && !me.IsMoving)
            {
                me.StartBlinkFrame();
                needToDestroyBunCount[me.Cell.x]++;
                me.IsMoving = true;
                AniDestroyBun(me, 0.001f, timeByRemoveBun);
                nCount++;
            }
        }
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            SpriteBun me = gameLogic.GameGrid[x, nY].Bun;
            if (null != me && !me.IsMoving)
            {
                me.StartBlinkFrame();
                needToDestroyBunCount[me.Cell.x]++;
                me.IsMoving = true;
                AniDestroyBun(me, 0.001f, timeByRemoveBun);
                nCount++;
            }
        }
        PlayEffectByBombSquare();
        PlayEffectByDestroy(comboCount);
        int score = UserDataController.Instance.AddScoreByBunCount(nCount, comboCount, true);
        if (pos != Vector3.zero) {
            AddScoreLabelWithBunObjectPosition(pos, score);
        }
    }

    /// <summary>
    /// Places one wave effect at the bun's x with local y -500 and the other at local x 300 with
    /// the bun's y, both at depth -10.
    /// </summary>
    private void EffectCrossShow(SpriteBun bun)
    {
        GameObject effectExplodeEff = Resources.Load("wave billboard 12") as GameObject;
        GameObject gef = (GameObject)GameObject.Instantiate(effectExplodeEff);
        gef.transform.parent = bun.transform.parent;
        gef.transform.localPosition = bun.transform.localPosition;
        gef.transform.localPosition = new Vector3(bun.transform.localPosition.x, -500.0f, -10.0f);
        gef.transform.localRotation = bun.transform.localRotation;
        SyvolinHelper.SetGameObjectLayerRecursively(gef, bun.gameObject.layer);
        SetParticlesActive(gef, true);

        GameObject effectExplodeEff2 = Resources.Load("wave billboard 121") as GameObject;
        GameObject gef2 = (GameObject)GameObject.Instantiate(effectExplodeEff2);
        gef2.transform.parent = bun.transform.parent;
        gef2.transform.localPosition = bun.transform.localPosition;
        gef2.transform.localPosition = new Vector3(300.0f, bun.transform.localPosition.y, -10.0f);
        gef2.transform.localRotation = bun.transform.localRotation;
        SyvolinHelper.SetGameObjectLayerRecursively(gef2, bun.gameObject.layer);
        SetParticlesActive(gef2, true);
    }

    /// <summary>
    /// Starts removing a bun. It plays an unpooled BubbleExplosion slightly in front, shrinks the
    /// bun to the given scale with easeInCubic and calls RemoveBunFromGridCompleted when done. It
    /// also spawns pooled effect A for about half a second. Callers must have raised
    /// needToDestroyBunCount for the bun's column first.
    /// </summary>
    private void AniDestroyBun(SpriteBun bun, float scale, float time)
    {
        if (null == bun)
        {
            return;
        }
        bun.StartBlinkFrame();
        GameObject bblFlame = Resources.Load("BubbleExplosion") as GameObject;
        effectFlame1 = (GameObject)GameObject.Instantiate(bblFlame);
        effectFlame1.transform.position = bun.transform.position;
        effectFlame1.transform.position += new Vector3(0, 0, -2);
        effectFlame1.transform.localScale = this.transform.localScale;
        effectFlame1.SetActive(true);
        scaleHash = new Hashtable();
        scaleHash.Add("Time", time);
        scaleHash.Add("LoopType", iTween.LoopType.none);
        scaleHash.Add("EaseType", iTween.EaseType.easeInCubic);
        scaleHash.Add("OnComplete", "RemoveBunFromGridCompleted");
        scaleHash.Add("OnCompleteTarget", this.gameObject);
        scaleHash.Add("OnCompleteParams", bun.gameObject);
        scaleHash.Add("Scale", new Vector3(scale, scale, scale));
        iTween.ScaleTo(bun.gameObject, scaleHash);
        GameObject go = SpawnEffectWithGameObject(bun.gameObject, 0.498765f, poolEffectTypeA);
        SetArcadeParticleScaleAndColor(go, effectTypeA);
        bun.DestroyBun();
    }

    /// <summary>
    /// Same as AniDestroyBun, but its completion callback is RemoveBunAllFromGridCompleted, which
    /// does not refill the top row.
    /// </summary>
    private void AniDestroyBunAll(SpriteBun bun, float scale, float time)
    {
        if (null == bun)
        {
            return;
        }
        bun.StartBlinkFrame();
        GameObject bblFlame = Resources.Load("BubbleExplosion") as GameObject;
        effectFlame1 = (GameObject)GameObject.Instantiate(bblFlame);
        effectFlame1.transform.position = bun.transform.position;
        effectFlame1.transform.position += new Vector3(0, 0, -2);
        effectFlame1.transform.localScale = this.transform.localScale;
        effectFlame1.SetActive(true);
        scaleHash = new Hashtable();
        scaleHash.Add("Time", time);
        scaleHash.Add("LoopType", iTween.LoopType.none);
        scaleHash.Add("EaseType", iTween.EaseType.easeInCubic);
        scaleHash.Add("OnComplete", "RemoveBunAllFromGridCompleted");
        scaleHash.Add("OnCompleteTarget", this.gameObject);
        scaleHash.Add("OnCompleteParams", bun.gameObject);
        scaleHash.Add("Scale", new Vector3(scale, scale, scale));
        iTween.ScaleTo(bun.gameObject, scaleHash);
        GameObject go = SpawnEffectWithGameObject(bun.gameObject, 0.498765f, poolEffectTypeA);
        SetArcadeParticleScaleAndColor(go, effectTypeA);
        bun.DestroyBun();
    }

    /// <summary>
    /// Copies the minimum and maximum particle sizes from the prefab's three named children onto
    /// the spawned copy, scaled by scaleByParticles. Reading from the template keeps a reused
    /// pooled effect from compounding the scale. Missing children are skipped.
    /// </summary>
    private void SetArcadeParticleScaleAndColor(GameObject pa, GameObject eff)
    {
        Transform fromCore = eff.transform.Find("VFX_ArcadeOneTimerCoreA");
        Transform fromRays = eff.transform.Find("VFX_ArcadeOneTimerRaysA");
        Transform fromGlow = eff.transform.Find("VFX_RaysGlowingOneTimerB");

        Transform destCore = pa.transform.Find("VFX_ArcadeOneTimerCoreA");
        Transform destRays = pa.transform.Find("VFX_ArcadeOneTimerRaysA");
        Transform destGlow = pa.transform.Find("VFX_RaysGlowingOneTimerB");
        if (null != fromCore && null != destCore)
        {
            ParticleEmitter from = fromCore.particleEmitter;
            ParticleEmitter dest = destCore.particleEmitter;
            dest.minSize = from.minSize * scaleByParticles;
            dest.maxSize = from.maxSize * scaleByParticles;
        }
        if (null != fromRays && null != destRays)
        {
            ParticleEmitter from = fromRays.particleEmitter;
            ParticleEmitter dest = destRays.particleEmitter;
            dest.minSize = from.minSize * scaleByParticles;
            dest.maxSize = from.maxSize * scaleByParticles;
        }
        if (null != fromGlow && null != destGlow)
        {
            ParticleEmitter from = fromGlow.particleEmitter;
            ParticleEmitter dest = destGlow.particleEmitter;
            dest.minSize = from.minSize * scaleByParticles;
            dest.maxSize = from.maxSize * scaleByParticles;
        }
    }

    /// <summary>
    /// Turns emission on or off for each child that has a ParticleEmitter and for that child's own
    /// children.
    /// </summary>
    private void SetParticlesActive(GameObject pa, bool isActive)
    {
        
        foreach (Transform child in pa.transform)
        {
            if (null != child.gameObject.particleEmitter)
            {
                child.gameObject.particleEmitter.emit = isActive;
                foreach (Transform grandChild in child)
                {
                    grandChild.gameObject.particleEmitter.emit = isActive;
                }
            }

        }
    }

    /// <summary>
    /// Stops emission after t seconds and returns the object to its pool t/10 later. Example: with
    /// 0.498765 emission stops near 0.499 s and the object goes back near 0.549 s.
    /// </summary>
    private IEnumerator DelayDestroyEffectObjectWithPool(GameObject go, GameObjectPool pool, float t)
    {
        yield return new WaitForSeconds(t);
        SetParticlesActive(go, false);
        yield return new WaitForSeconds(t / 10.0f);
        pool.Destroy(go);
    }

    /// <summary>
    /// Takes an effect from the pool, puts it under the bun's parent 10 units nearer in local z
    /// with the same rotation and layer, starts emission and schedules its return.
    /// </summary>
    private GameObject SpawnEffectWithGameObject(GameObject go, float destroyDelay, GameObjectPool pool)
    {
        GameObject goEffect = pool.Spawn();
        goEffect.transform.parent = go.transform.parent;
        goEffect.transform.localPosition = go.transform.localPosition;
        goEffect.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z - 10);
        goEffect.transform.localRotation = go.transform.localRotation;
        SyvolinHelper.SetGameObjectLayerRecursively(goEffect, go.layer);
        SetParticlesActive(goEffect, true);
        StartCoroutine(DelayDestroyEffectObjectWithPool(goEffect, pool, destroyDelay));
        return goEffect;
    }

    /// <summary>
    /// When the chain has reached comboLimit1 - 1 matches, the bun becomes a RandCombo8 bun and
    /// stays on the board unlocked instead of being destroyed. comboCount is raised here as well,
    /// so this happens at most once per chain.
    /// </summary>
    private bool comboHit(SpriteBun bun)
    {
        if (comboCount == comboLimit1 - 1)
        {
            comboCount++;
            bun.SetRandType(RandType.RandCombo8);
            gameLogic.GameGrid[bun.Cell.x, bun.Cell.y].IsLocked = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles a three-bun match. Each bun is first checked for the combo reward, then its stored
    /// effect is fired before it is marked moving. It is destroyed only if a blast has not already
    /// taken it. The label goes at the second bun destroyed, and the score call always passes 3.
    /// </summary>
    private void DoMatchEffect3(MatchItemData item)
    {
        Vector3 pos = Vector3.zero;
        int nCount = 0;
        foreach (string key in item.hashBun.Keys)
        {
            SpriteBun obj = (SpriteBun)item.hashBun[key];
            if (!comboHit(obj))
            {
                EffectEmitter(obj);
                if (null != obj && !obj.IsMoving)
                {
                    obj.StartBlinkFrame();
                    needToDestroyBunCount[obj.Cell.x]++;
                    obj.IsMoving = true;
                    AniDestroyBun(obj, 0.001f, timeByRemoveBun);
                    nCount++;
                    if (nCount == 2)
                    {
                        pos = obj.transform.position;
                    }
                }
            }
        }

        PlayEffectByDestroy(comboCount);
        int score = UserDataController.Instance.AddScoreByBunCount(3, comboCount, false);
        if (pos != Vector3.zero) {
            AddScoreLabelWithBunObjectPosition(pos, score);
        }
    }

    /// <summary>
    /// Handles a four-bun match. All stored effects fire first, then the centre bun turns into an
    /// explode bun and stays unlocked while the rest are destroyed. The centre bun is counted in
    /// the score too, and the label uses the swapped bun's local position.
    /// </summary>
    private void DoMatchEffect4(MatchItemData item, SpriteBun bunSave)
    {
        Vector3 pos = Vector3.zero;
        if (null != bunSave)
        {
            pos = bunSave.transform.localPosition;
        }
        int nCount = 0;
        SpriteBun bun = null, bunCenter=null;
        foreach (string key in item.hashBun.Keys)
        {
            bun = (SpriteBun)item.hashBun[key];
            EffectEmitter(bun);
        }
        bunCenter = item.bunCenter;
        foreach (string key in item.hashBun.Keys)
        {
            bun = (SpriteBun)item.hashBun[key];
            if (null != bun && !bun.IsMoving && !comboHit(bun))
            {
                if (null != bunCenter && bunCenter.Cell.x == bun.Cell.x && bunCenter.Cell.y == bun.Cell.y)
                {
                    MatchEffect4(bun);
                    gameLogic.GameGrid[bun.Cell.x, bun.Cell.y].IsLocked = false;
                }
                else
                {
                    needToDestroyBunCount[bun.Cell.x]++;
                    bun.IsMoving = true;
                    AniDestroyBun(bun, 0.001f, timeByRemoveBun);
                }
                nCount++;
            }
        }

        PlayEffectByBombLine();
        PlayEffectByDestroy(comboCount);
        int score = UserDataController.Instance.AddScoreByBunCount(nCount, comboCount, true);
        if (pos != Vector3.zero) {
            AddScoreLabelWithBunObjectPosition(pos, score);
        }
    }

    /// <summary>
    /// Makes a bun an explode bun. It attaches the rune 14 and Flame effects as children, which
    /// DestroyBun later removes, and sets the spread of the flame's OuterCore by mode: 25, 15 or 10
    /// for modes 0, 1 and 2.
    /// </summary>
    private void MatchEffect4(SpriteBun bun)
    {
        GameObject bblFlame = Resources.Load("rune 14") as GameObject;
        effectFlame1 = (GameObject)GameObject.Instantiate(bblFlame);
        effectFlame1.transform.position = bun.transform.position;
        effectFlame1.transform.position += new Vector3(0, 0, -1);
        effectFlame1.transform.localScale = this.transform.localScale;
        effectFlame1.transform.parent = bun.transform;

        prefab = Resources.Load("Flame") as GameObject;
        effectFlame = (GameObject)GameObject.Instantiate(prefab);
        effectFlame.transform.position = bun.transform.position;
        effectFlame.transform.position += new Vector3(0, 0, 20);
        effectFlame.transform.localScale = this.transform.localScale;
        effectFlame.transform.parent = bun.transform;

        switch (LoadingController.paramInt)
        {
            case 0:
                SetParticalChildRandVelocity(effectFlame, "OuterCore", new Vector3(25,25,25));
                break;
            case 1:
                SetParticalChildRandVelocity(effectFlame, "OuterCore", new Vector3(15,15,15));
                break;
            case 2:
                SetParticalChildRandVelocity(effectFlame, "OuterCore", new Vector3(10,10,10));
                break;
        }
        effectFlame.SetActive(true);
        bun.Effect = BunEffect.Explode;
    }

    /// <summary>
    /// Handles a five-bun match. The centre bun turns into a Randing bun with a ring 28 effect and
    /// stays unlocked, and the rest are destroyed. Unlike the other match handlers, it does not
    /// check comboHit.
    /// </summary>
    private void DoMatchEffect5(MatchItemData item, SpriteBun bunSave)
    {
        int nCount = 0;
        Vector3 pos = Vector3.zero;
        if (null != bunSave)
        {
            pos = bunSave.transform.localPosition;
        }
        SpriteBun bunCenter = item.bunCenter;
        SpriteBun bun = null;
        foreach (string key in item.hashBun.Keys)
        {
            bun = (SpriteBun)item.hashBun[key];
            EffectEmitter(bun);
            if (null != bun && !bun.IsMoving)
            {
                if (null != bunCenter && bunCenter.Cell.x == bun.Cell.x && bunCenter.Cell.y == bun.Cell.y)
                {
                    GameObject bblFlame = Resources.Load("ring 28") as GameObject;
                    effectFlame1 = (GameObject)GameObject.Instantiate(bblFlame);
                    effectFlame1.transform.position = bun.transform.position;
                    effectFlame1.transform.position += new Vector3(0, 0, -1);
                    effectFlame1.transform.localScale = this.transform.localScale;
                    effectFlame1.transform.parent = bun.transform;
                    effectFlame1.SetActive(true);
                    bun.SetRandType(RandType.Randing, gameLogic.GameSizeDefine.bunTypeCount);
                    gameLogic.GameGrid[bun.Cell.x, bun.Cell.y].IsLocked = false;
                }
                else
                {
                    needToDestroyBunCount[bun.Cell.x]++;
                    bun.IsMoving = true;
                    AniDestroyBun(bun, 0.001f, timeByRemoveBun);
                }
                nCount++;
            }
        }
        PlayEffectByBombCross();
        PlayEffectByDestroy(comboCount);
        int score = UserDataController.Instance.AddScoreByBunCount(nCount, comboCount, true);
        if (pos != Vector3.zero) {
            AddScoreLabelWithBunObjectPosition(pos, score);
        }
    }

    /// <summary>
    /// Handles a cross-shaped match. It follows DoMatchEffect4, but the centre becomes a cross bun
    /// through MatchEffectT and the score is not flagged.
    /// </summary>
    private void DoMatchEffectT(MatchItemData item, SpriteBun bunSave)
    {
        int nCount = 0;
        Vector3 pos = Vector3.zero;
        if (null != bunSave)
        {
            pos = bunSave.transform.localPosition;
        }
        SpriteBun bunCenter = item.bunCenter;
        SpriteBun bun = null;
        foreach (string key in item.hashBun.Keys)
        {
            bun = (SpriteBun)item.hashBun[key];
            EffectEmitter(bun);
            if (null != bun && !bun.IsMoving && !comboHit(bun))
            {
                if (null != bunCenter && bunCenter.Cell.x == bun.Cell.x && bunCenter.Cell.y == bun.Cell.y)
                {
                    MatchEffectT(bun);
                    gameLogic.GameGrid[bun.Cell.x, bun.Cell.y].IsLocked = false;
                }
                else
                {
                    needToDestroyBunCount[bun.Cell.x]++;
                    bun.IsMoving = true;
                    AniDestroyBun(bun, 0.001f, timeByRemoveBun);
                }
                nCount++;
            }
        }
        PlayEffectByBombLine();
        PlayEffectByDestroy(comboCount);
        int score = UserDataController.Instance.AddScoreByBunCount(nCount, comboCount, false);
        if (pos != Vector3.zero) {
            AddScoreLabelWithBunObjectPosition(pos, score);
        }
    }

    /// <summary>
    /// Makes a bun a cross bun. It attaches rune 12 at 1.5 times the bun's scale and the Ice effect
    /// as children, and sets the same mode-based OuterCore spread as MatchEffect4.
    /// </summary>
    private void MatchEffectT(SpriteBun bun)
    {
        GameObject bblFlame = Resources.Load("rune 12") as GameObject;
        effectFlame1 = (GameObject)GameObject.Instantiate(bblFlame);
        effectFlame1.transform.position = bun.transform.position;
        effectFlame1.transform.position += new Vector3(0, 0, 20);
        effectFlame1.transform.localScale = new Vector3(bun.transform.localScale.x * 1.5f, bun.transform.localScale.y * 1.5f, bun.transform.localScale.z * 1.5f);
        effectFlame1.transform.parent = bun.transform;
        effectFlame1.SetActive(true);

        prefab = Resources.Load("Ice") as GameObject;
        effectFlame = (GameObject)GameObject.Instantiate(prefab);
        effectFlame.transform.position = bun.transform.position;
        effectFlame.transform.position += new Vector3(0, 0, 30);
        effectFlame.transform.localScale = this.transform.localScale;
        effectFlame.transform.parent = bun.transform;
        switch (LoadingController.paramInt)
        {
            case 0:
                SetParticalChildRandVelocity(effectFlame, "OuterCore", new Vector3(25,25,25));
                break;
            case 1:
                SetParticalChildRandVelocity(effectFlame, "OuterCore", new Vector3(15,15,15));
                break;
            case 2:
                SetParticalChildRandVelocity(effectFlame, "OuterCore", new Vector3(10,10,10));
                break;
        }
        effectFlame.SetActive(true);
        bun.Effect = BunEffect.Cross;
    }

    /// <summary>
    /// Sets the random velocity of a named child's ParticleEmitter; the child must exist.
    /// </summary>
    private void SetParticalChildRandVelocity(GameObject go,string childName,Vector3 randVelocity)
    {
        go.transform.FindChild(childName).GetComponent<ParticleEmitter>().rndVelocity = randVelocity;
    }

    /// <summary>
    /// Sets a named child's particle sizes to zero.
    /// </summary>
    private void SetParticalChildSize(GameObject go, string childName)
    {
        go.transform.FindChild(childName).GetComponent<ParticleEmitter>().maxSize = 0.0f;
        go.transform.FindChild(childName).GetComponent<ParticleEmitter>().minSize = 0.0f;
    }

    /// <summary>
    /// Finds all current matches, locks their cells so they cannot be swapped while being cleared,
    /// and hands each match to the handler for its type. bun gives the score label's position and
    /// is null when the status tick calls this.
    /// </summary>
    public void StartDestroyProcess(SpriteBun bun, string source)
    {
        
        Hashtable hash = gameLogic.GetMatchList(gameLogic.GameGrid);
        gameLogic.LockCellWithMatchList(hash);

        foreach (string keyItem in hash.Keys)
        {
            MatchItemData item = (MatchItemData)hash[keyItem];
            switch (item.itemType)
            {

                case MatchType.Match3:
                    DoMatchEffect3(item);
                    break;
                case MatchType.Match4:
                    DoMatchEffect4(item, bun);
                    break;
                case MatchType.Match5:
                    DoMatchEffect5(item, bun);
                    break;
                case MatchType.MatchCross:
                    DoMatchEffectT(item, bun);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Swap state machine, run as each of the two swap tweens lands. Both buns start at 4 and drop
    /// to 3 on landing; when the second lands, IsCanSwap either commits the exchange (state 0) or
    /// sends both back (state 2). On the way back each drops to 1, and when both are at 1 they
    /// return to 0 and idle.
    /// </summary>
    private void AniTestMoveBunCompleted(GameObject go)
    {
        SpriteBun bun = go.GetComponent<SpriteBun>();
        if (null != bun)
        {
            foreach (Transform child in bun.transform)
            {
                // Instantiate adds (Clone) to the object's name, so this removes the arrow bubbles
                // that SetBubleForBun attached.
                if (child.gameObject.name.Equals("BubbleSprite(Clone)"))
                {
                    DestroyImmediate(child.gameObject);
                }
            }
            if (bun.TestState == 4)
            {
                bun.TestState = 3;
                if (bun.TargetBun.TestState == 3)
                {
                    if (gameLogic.IsCanSwap(bun))
                    {
                        bun.IsMoving = bun.TargetBun.IsMoving = false;
                        bun.TestState = bun.TargetBun.TestState = 0;
                        ExchangeBothBunData(bun, bun.TargetBun);
                        DisplayNiceGoodComboLabel(comboCount);
                    }
                    else
                    {
                        bun.TestState = bun.TargetBun.TestState = 2;
                        SwapSpritePosition(bun, bun.TargetBun);
                    }
                }
            }
            else if (bun.TestState == 2)
            {
                bun.TestState = 1;
                if (bun.TargetBun.TestState == 1)
                {
                    bun.TestState = bun.TargetBun.TestState = 0;
                    bun.IsMoving = bun.TargetBun.IsMoving = false;
                }
            }
        }
    }


    /// <summary>
    /// Moves me to target's current position in timeByExchangeBun seconds, with
    /// AniTestMoveBunCompleted called back; the three methods below build the same tween.
    /// </summary>
    private void MoveBunWithPathByL2R(SpriteBun me, SpriteBun target)
    {
        Hashtable moveHash = new Hashtable();
        moveHash.Add("Time", timeByExchangeBun);
        moveHash.Add("LoopType", iTween.LoopType.none);
        moveHash.Add("EaseType", iTween.EaseType.linear);
        moveHash.Add("OnComplete", "AniTestMoveBunCompleted");
        moveHash.Add("OnCompleteTarget", this.gameObject);
        moveHash.Add("OnCompleteParams", me.transform.gameObject);
        moveHash.Add("Position", target.transform.position);
        iTween.MoveTo(me.transform.gameObject, moveHash);
    }
    private void MoveBunWithPathByR2L(SpriteBun me, SpriteBun target)
    {
        Hashtable moveHash = new Hashtable();
        moveHash.Add("Time", timeByExchangeBun);
        moveHash.Add("LoopType", iTween.LoopType.none);
        moveHash.Add("EaseType", iTween.EaseType.linear);
        moveHash.Add("OnComplete", "AniTestMoveBunCompleted");
        moveHash.Add("OnCompleteTarget", this.gameObject);
        moveHash.Add("OnCompleteParams", me.transform.gameObject);
        moveHash.Add("Position", target.transform.position);
        iTween.MoveTo(me.transform.gameObject, moveHash);
    }
    private void MoveBunWithPathByU2D(SpriteBun me, SpriteBun target)
    {
        Hashtable moveHash = new Hashtable();
        moveHash.Add("Time", timeByExchangeBun);
        moveHash.Add("LoopType", iTween.LoopType.none);
        moveHash.Add("EaseType", iTween.EaseType.linear);
        moveHash.Add("OnComplete", "AniTestMoveBunCompleted");
        moveHash.Add("OnCompleteTarget", this.gameObject);
        moveHash.Add("OnCompleteParams", me.transform.gameObject);
        moveHash.Add("Position", target.transform.position);
        iTween.MoveTo(me.transform.gameObject, moveHash);
    }
    private void MoveBunWithPathByD2U(SpriteBun me, SpriteBun target)
    {
        Hashtable moveHash = new Hashtable();
        moveHash.Add("Time", timeByExchangeBun);
        moveHash.Add("LoopType", iTween.LoopType.none);
        moveHash.Add("EaseType", iTween.EaseType.linear);
        moveHash.Add("OnComplete", "AniTestMoveBunCompleted");
        moveHash.Add("OnCompleteTarget", this.gameObject);
        moveHash.Add("OnCompleteParams", me.transform.gameObject);
        moveHash.Add("Position", target.transform.position);
        iTween.MoveTo(me.transform.gameObject, moveHash);
    }

    /// <summary>
    /// Picks the move helpers from the positions, using a 3-unit gap in x first and then in y, and
    /// starts both halves of the swap.
    /// </summary>
    private void ExchangeBothBunSprite(SpriteBun now, SpriteBun me)
    {
        if (now.transform.position.x - me.transform.position.x > 3.0f)
        {
            MoveBunWithPathByR2L(now, me);
            MoveBunWithPathByL2R(me, now);
        }
        else if (me.transform.position.x - now.transform.position.x > 3.0f)
        {
            MoveBunWithPathByL2R(now, me);
            MoveBunWithPathByR2L(me, now);
        }
        else if (now.transform.position.y - me.transform.position.y > 3.0f)
        {
            MoveBunWithPathByU2D(now, me);
            MoveBunWithPathByD2U(me, now);
        }
        else
        {
            MoveBunWithPathByD2U(now, me);
            MoveBunWithPathByU2D(me, now);
        }
    }
    /// <summary>
    /// Exchanges the two cells' types and bun links and then the buns' cell references, so grid
    /// data matches the sprites after an accepted swap.
    /// </summary>
    private void ExchangeBothBunData(SpriteBun now, SpriteBun me)
    {
        BunColour tp = gameLogic.GameGrid[now.Cell.x, now.Cell.y].BunType;
        gameLogic.GameGrid[now.Cell.x, now.Cell.y].BunType = gameLogic.GameGrid[me.Cell.x, me.Cell.y].BunType;
        gameLogic.GameGrid[me.Cell.x, me.Cell.y].BunType = tp;
        gameLogic.GameGrid[now.Cell.x, now.Cell.y].Bun = me;
        gameLogic.GameGrid[me.Cell.x, me.Cell.y].Bun = now;
        GridCell tempCell = now.Cell;
        now.Cell = me.Cell;
        me.Cell = tempCell;
    }

    /// <summary>
    /// Starts both halves of a swap. Direction comes from a 3-unit gap in x, then in y; each bun
    /// gets a bubble pointing toward the other and moves to the other's position. Selection slots
    /// from 1 upward are cleared, and callers clear slot 0.
    /// </summary>
    private void SwapSpritePosition(SpriteBun a, SpriteBun b)
    {
        if (a.transform.position.x - b.transform.position.x > 3.0f)
        {//left
            SetBubleForBun(a, b, new Vector3(1, 0, 1), new Vector3(-1, 0, 1));
            MoveBunWithPathByR2L(a, b);
            MoveBunWithPathByL2R(b, a);
        }
        else if (b.transform.position.x - a.transform.position.x > 3.0f)
        {//right
            SetBubleForBun(a, b, new Vector3(-1, 0, 1), new Vector3(1, 0, 1));
            MoveBunWithPathByL2R(a, b);
            MoveBunWithPathByR2L(b, a);
        }
        else if (a.transform.position.y - b.transform.position.y > 3.0f)
        {//up
            SetBubleForBun(a, b, new Vector3(0, -1, 1), new Vector3(0, 1, 1));
            MoveBunWithPathByU2D(a, b);
            MoveBunWithPathByD2U(b, a);
        }
        else
        {//down
            SetBubleForBun(a, b, new Vector3(0, 1, 1), new Vector3(0, -1, 1));
            MoveBunWithPathByD2U(a, b);
            MoveBunWithPathByU2D(b, a);
        }
        for (int i = 1; i < Const.MAX_FINGER_COUNT; i++)
        {
            lastSelectedBunByFinger[i] = null;
        }
    }

    /// <summary>
    /// Attaches a bubble sprite to each bun, 5 units along its direction vector and 5 units deeper,
    /// at 1.5 times the bun's scale. The bubbles are marked as not normal buns and not random, and
    /// AniTestMoveBunCompleted removes them.
    /// </summary>
    public void SetBubleForBun(SpriteBun a, SpriteBun b, Vector3 av, Vector3 bv)
    {
        Vector3 posa = a.gameObject.transform.position;
        posa.x += 5 * av.x;
        posa.y += 5 * av.y;
        posa.z += 5;
        GameObject green = Resources.Load("BubbleSprite") as GameObject;
        GameObject greenBubble = (GameObject)GameObject.Instantiate(green);
        SpriteBun greenBun = greenBubble.GetComponent<SpriteBun>();
        greenBun.IsNormalBun = false;
        greenBun.IsMoving = false;
        greenBun.SetRandType(RandType.RandStop);
        greenBubble.transform.parent = a.transform;
        greenBubble.transform.position = posa;
        greenBubble.transform.localScale = new Vector3(a.transform.localScale.x * 1.5f, a.transform.localScale.y * 1.5f, a.transform.localScale.z * 1.5f);
        greenBubble.SetActive(true);

        Vector3 posb = b.gameObject.transform.position;
        posb.x += 5 * bv.x;
        posb.y += 5 * bv.y;
        posb.z += 5;
        GameObject red = Resources.Load("BubbleSprite") as GameObject;
        GameObject redBubble = (GameObject)GameObject.Instantiate(red);
        SpriteBun redBun = redBubble.GetComponent<SpriteBun>();
        redBun.IsNormalBun = false;
        redBun.IsMoving = false;
        redBun.SetRandType(RandType.RandStop);
        redBubble.transform.parent = b.transform;
        redBubble.transform.position = posb;
        redBubble.transform.localScale = new Vector3(b.transform.localScale.x * 1.5f, b.transform.localScale.y * 1.5f, b.transform.localScale.z * 1.5f);
        redBubble.SetActive(true);
    }

    /// <summary>
    /// Starts a swap only if CanMoveByAandB allows it. Both buns are marked moving and linked as
    /// each other's target, with state 4, before the tweens start.
    /// </summary>
    private bool MatchTestBothBun(SpriteBun a, SpriteBun b)
    {
        if (a.IsMoving || b.IsMoving)
        {
            return false;
        }
        if (gameLogic.CanMoveByAandB(a, b))
        {
            a.IsMoving = b.IsMoving = true;
            a.TargetBun = b;
            b.TargetBun = a;
            a.TestState = b.TestState = 4;
            SwapSpritePosition(a, b);
            return true;
        }
        return false;
    }

    public void SaveCurrentStatusToFile()
    {
        SaveCurrentStatusToFile(false);
    }

    /// <summary>
    /// Chooses the save file by mode: classic for 0 and for any unknown mode, time attack for 1 and
    /// nightmare for 2. User data is backed up before the game status is written.
    /// </summary>
    public void SaveCurrentStatusToFile(bool isStageEnd)
    {
        GameStatusSaverLoader gameSaver = null;
        if (LoadingController.paramInt == 0)
        {
            gameSaver = new GameStatusSaverLoader(Const.FILE_RECORD_CLASSIC);
        }
        else if (LoadingController.paramInt == 1)
        {
            gameSaver = new GameStatusSaverLoader(Const.FILE_RECORD_TIMEATTACK);
        }
        else if (LoadingController.paramInt == 2)
        {
            gameSaver = new GameStatusSaverLoader(Const.FILE_RECORD_NIGHTMARE);
        }
        else
        {
            gameSaver = new GameStatusSaverLoader(Const.FILE_RECORD_CLASSIC);
        }
        gameSaver.myData.BackupUserData();
        gameSaver.SaveGameStatusToFile(isStageEnd);
    }

    /// <summary>
    /// Blinks one bun that GetOneTipFast reports can move, if any.
    /// </summary>
    public void LetsTip()
    {
        SpriteBun one = gameLogic.GetOneTipFast();
        if (null != one)
        {
            one.StartBlinkFrame();
        }
    }

    public void LetsTipByCount(int count)
    {
        LetsTipByCount(count, false);
    }

    /// <summary>
    /// Finds every swap that would make a match and starts the hint chain. Paid hints need a tip
    /// credit and the playing status, and cost one credit; free hints skip both checks. Nothing
    /// happens while the guide is shown.
    /// </summary>
    public void LetsTipByCount(int count, bool isFreed)
    {
        if (isEducation)
        {
            return;
        }
        if (!isFreed)
        {
            if (UserDataController.Instance.UserTipCount <= 0 || LoadingController.gameStatus != PlayStatus.playing)
            {
                return;
            }
            UserDataController.Instance.UserTipCount--;
        }
        // Clears every selection and stops every bun blink so only the hint stands out.
        for (int i = 0; i < Const.MAX_FINGER_COUNT; i++)
        {
            if (null != lastSelectedBunByFinger[i])
            {
                lastSelectedBunByFinger[i].StopBlinkFrame();
                lastSelectedBunByFinger[i] = null;
            }
        }
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {
                if (null != gameLogic.GameGrid[x, y].Bun)
                {
                    gameLogic.GameGrid[x, y].Bun.StopBlinkFrame();
                }
            }
        }

        // hashT maps "x,y" to the bun at the left or lower cell of a swap that makes a match. If
        // swapping (2,3) with (3,3) matches, then hashT["2,3"] holds the bun at (2,3), and a
        // matching downward swap writes the same key again.
        Hashtable hashT = new Hashtable();

        // The grid copy shares bun references with GameGrid, so trial swaps change only the copy's
        // cell contents.
        GridCell[,] grid2 = new GridCell[Const.MAX_COLS_COUNT, Const.MAX_ROWS_COUNT];
        for (int x = 0; x < Const.MAX_COLS_COUNT; x++)
        {
            for (int y = 0; y < Const.MAX_ROWS_COUNT; y++)
            {
                grid2[x, y] = new GridCell(x, y);
                grid2[x, y].BunType = gameLogic.GameGrid[x, y].BunType;
                grid2[x, y].Bun = gameLogic.GameGrid[x, y].Bun;
            }
        }

        for (int x = 0; x < Const.MAX_COLS_COUNT; x++)
        {
            for (int y = 0; y < Const.MAX_ROWS_COUNT; y++)
            {
                // Tries the right-hand swap, asks for matches and swaps back. The undo writes the
                // neighbour back first, because grid2[x, y] still holds the neighbour's contents.
                if (x < Const.MAX_COLS_COUNT - 1)
                {
                    BunColour t = grid2[x, y].BunType;
                    SpriteBun b = grid2[x, y].Bun;
                    grid2[x, y].BunType = grid2[x + 1, y].BunType;
                    grid2[x, y].Bun = grid2[x + 1, y].Bun;


                    grid2[x + 1, y].Bun = b;
                    grid2[x + 1, y].BunType = t;

                    Hashtable hash = gameLogic.GetMatchList(grid2);

                    grid2[x + 1, y].Bun = grid2[x, y].Bun;
                    grid2[x + 1, y].BunType = grid2[x, y].BunType;

                    grid2[x, y].BunType = t;
                    grid2[x, y].Bun = b;

                    if (hash.Count > 0)
                    {
                        hashT[x + "," + y] = grid2[x, y].Bun;

                    }
                }
                //check down side
                if (y < Const.MAX_ROWS_COUNT - 1)
                {
                    BunColour t = grid2[x, y].BunType;
                    SpriteBun b = grid2[x, y].Bun;
                    grid2[x, y].BunType = grid2[x, y + 1].BunType;
                    grid2[x, y].Bun = grid2[x, y + 1].Bun;


                    grid2[x, y + 1].Bun = b;
                    grid2[x, y + 1].BunType = t;

                    Hashtable hash = gameLogic.GetMatchList(grid2);

                    grid2[x, y + 1].Bun = grid2[x, y].Bun;
                    grid2[x, y + 1].BunType = grid2[x, y].BunType;

                    grid2[x, y].BunType = t;
                    grid2[x, y].Bun = b;

                    if (hash.Count > 0)
                    {
                        hashT[x + "," + y] = grid2[x, y].Bun;

                    }
                }
            }
        }
        AutoTipChain(hashT);
    }

    /// <summary>
    /// Loads up to MAX_FINGER_COUNT hint buns into fresh selection arrays, which drops any
    /// selection, and starts pulsing the first. Hashtable enumeration order is unspecified, so the
    /// first hint can be any candidate.
    /// </summary>
    public void AutoTipChain(Hashtable hash)
    {
        if (hash != null && hash.Count > 0)
        {
            currentTipIndex = 0;
            lastSelectedBunByFinger = new SpriteBun[Const.MAX_FINGER_COUNT];
            lastSelectedTimeByFinger = new float[Const.MAX_FINGER_COUNT];
            int x = 0;
            foreach (string key in hash.Keys)
            {
                SpriteBun me = (SpriteBun)hash[key];
                lastSelectedBunByFinger[x] = me;
                lastSelectedTimeByFinger[x] = Time.time;
                x++;
                if (x == Const.MAX_FINGER_COUNT)
                {
                    break;
                }
            }
            if (lastSelectedBunByFinger != null && null != lastSelectedBunByFinger[0])
            {
                // The pulse grows the bun from 0.8 to its current scale over one second, named Tip
                // so input can stop it, and calls TipOneTime when done.
                iTween.ScaleFrom(lastSelectedBunByFinger[0].gameObject,
                                 iTween.Hash("name", "Tip", 
                                             "Time", 1.0f,
                                 "LoopType", iTween.LoopType.none, 
                                 "Scale", new Vector3(0.8f,0.8f,0.8f), 
                                 "oncomplete", "TipOneTime",
                                 "oncompletetarget", this.gameObject,
                                 "OnCompleteParams", lastSelectedBunByFinger[0].gameObject));

                lastSelectedBunByFinger[0].StartBlinkFrame();

            }
        }
    }

    /// <summary>
    /// Pulse callback. While tipTimes is above zero the same bun pulses again, so each candidate
    /// pulses four times in all. Then every candidate is reset, tipTimes returns to 3 and the next
    /// slot pulses. An empty slot sets the index back to 0 and ends the chain.
    /// </summary>
    private void TipOneTime(GameObject go)
    {
        if (tipTimes > 0)
        {
            tipTimes--;

            iTween.ScaleFrom(go, iTween.Hash("name", "Tip", 
                                            "Time", 1.0f,
                                 "LoopType", iTween.LoopType.none, 
                                 "Scale", new Vector3(0.8f,0.8f,0.8f), 
                                 "oncomplete", "TipOneTime",
                                 "oncompletetarget", this.gameObject,
                                 "OnCompleteParams", go));
        }
        else
        {
            iTween.StopByName("Tip");
            for (int i = 0; i < lastSelectedBunByFinger.Length; i++)
            {
                if (null != lastSelectedBunByFinger[i])
                {
                    lastSelectedBunByFinger[i].gameObject.transform.localScale = normalScaleVector3;
                    lastSelectedBunByFinger[i].StopBlinkFrame();
                }
            }

            tipTimes = 3;
            currentTipIndex++;
            SpriteBun nextBun = lastSelectedBunByFinger[currentTipIndex % lastSelectedBunByFinger.Length];
            if (null != nextBun)
            {
                nextBun.StartBlinkFrame();
                iTween.ScaleFrom(nextBun.gameObject, 
                                 iTween.Hash("name", "Tip",
                                            "Time", 1.0f,
                                 "LoopType", iTween.LoopType.none, 
                                 "Scale", new Vector3(0.8f,0.8f,0.8f), 
                                 "oncomplete", "TipOneTime",
                                 "oncompletetarget", this.gameObject,
                                 "OnCompleteParams", nextBun.gameObject));
            }
            else
            {
                currentTipIndex = 0;
            }
        }
    }

    /// <summary>
    /// Destroys every child of the bun, such as attached effects and bubbles, so a reused pooled
    /// bun does not carry them, then lets the bun clean up and returns it to the pool.
    /// </summary>
    public void DestroyBun(SpriteBun bun)
    {
        if (null != bun)
        {
            foreach (Transform child in bun.transform)
            {
                Destroy(child.gameObject);
            }
            bun.DestroyBun();
            poolSpriteBun.Destroy(bun.gameObject);
        }
    }

    private void InitBun(GameObject target)
    {
        // 不需要 OnSpawn/OnDestroy,故初始化函数为空
    }

    /// <summary>
    /// Spawns a frame for a cell, links it into GameGrid, unlocks the cell and stops the frame's
    /// blink.
    /// </summary>
    private GameObject CreateNewFrameWithGridXY(int x, int y)
    {
        GameObject objFrame = CreateNewFrame(x, y);
        gameLogic.GameGrid[x, y].Frame = objFrame.GetComponent<SpriteBunFrame>();
        gameLogic.GameGrid[x, y].IsLocked = false;
        gameLogic.GameGrid[x, y].Frame.StopBlinkFrame(false);
        return objFrame;
    }

    /// <summary>
    /// Spawns a bun and clears the moving flag and random state a pooled object may still carry.
    /// </summary>
    private GameObject CreateNewBunWithGridXY(int x, int y)
    {
        GameObject objBun = CreateNewBun(x, y);
        if (null != objBun)
        {
            SpriteBun script = objBun.GetComponent<SpriteBun>();
            script.IsMoving = false;
            script.SetRandType(RandType.RandStop);
        }        
        return objBun;
    }

    /// <summary>
    /// Frames sit at local depth 1, behind buns at depth 0, under this object.
    /// </summary>
    private GameObject CreateNewFrame(int x, int y)
    {
        Vector3 pos = GridPos[x, y];
        GameObject objFrame = poolSpriteFrame.Spawn(pos, Quaternion.identity);
        objFrame.transform.parent = gameObject.transform;
        objFrame.transform.localPosition = new Vector3(pos.x, pos.y, 1);
        objFrame.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);

        return objFrame;
    }

    private void DestroyFrame(SpriteBunFrame frame)
    {
        if (null != frame)
        {
            poolSpriteFrame.Destroy(frame.gameObject);
        }
    }

    private GameObject CreateNewBun(int x, int y)
    {
        Vector3 pos = GridPos[x, y];
        GameObject objBun = poolSpriteBun.Spawn(pos, Quaternion.identity);
        objBun.transform.parent = gameObject.transform;
        objBun.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        objBun.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
        return objBun;
    }
    private void DisplayNiceGoodComboLabel(int nCombo)
    {
        DisplayNiceGoodComboLabel(nCombo, false);
    }

    /// <summary>
    /// Shows COMBO+n at the stored top-centre anchors, but only for combo counts 2 to 12.
    /// </summary>
    private void DisplayNiceGoodComboLabel(int nCombo, bool isDoubled)
    {
        if (null == labelCacheCombo)
        {
            labelCacheCombo = labelComboNiceGood.GetComponent<UILabel>();
        }
        switch (nCombo)
        {
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
                BunLabelBarController.Instance.ShowComboTip(bunTop, bunBottom, "COMBO+" + nCombo);
                break;
        }

    }

    /// <summary>
    /// Grows the combo label over 0.555 s and then hides it through HideComboLabel.
    /// </summary>
    private void ShowComboLabelCompleted()
    {
        iTween.ScaleTo(labelCacheCombo.gameObject, iTween.Hash("scale", new Vector3(41.6f, 49.6f, 1), "time", 0.555f,
            "oncomplete", "HideComboLabel", "oncompletetarget", this.gameObject));
    }

    private void HideComboLabel()
    {
        labelCacheCombo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes each column's spawn, destroy and drop counters to labels named TestNumber,
    /// TestNumberA and TestNumberB, if those exist. Example: "BRON:,0,2,0" means two new buns are
    /// still flying into column 1.
    /// </summary>
    private void TestUpdateInfo()
    {
        string testInfo = "BRON:";
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            testInfo += "," + needToBronBunCount[x];
        }
        GameObject testObj = GameObject.Find("TestNumber");
        if (null != testObj)
        {
            testObj.GetComponent<UILabel>().text = testInfo;
        }

        string testInfo10 = "DESTROY:";
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            testInfo10 += "," + needToDestroyBunCount[x];
        }
        GameObject testObj1 = GameObject.Find("TestNumberA");
        if (null != testObj1)
        {
            testObj1.GetComponent<UILabel>().text = testInfo10;
        }

        string testInfo11 = "MOVE:";
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            testInfo11 += "," + needToMoveBunCount[x];
        }
        GameObject testObj2 = GameObject.Find("TestNumberB");
        if (null != testObj2)
        {
            testObj2.GetComponent<UILabel>().text = testInfo11;
        }
    }
    /// <summary>
    /// Starts a fast shrink (0.1 s) of every bun on the board through AniDestroyBunAll, whose
    /// completion does not refill the top row. Empty cells are skipped by its null check.
    /// </summary>
    public void BunDisappear()
    {
        for (int x = 0; x < normalGridColumnCount; x++)
        {
            for (int y = 0; y < normalGridRowCount; y++)
            {

                AniDestroyBunAll(gameLogic.GameGrid[x, y].Bun, 0.0001f, 0.1f);

            }
        }
    }
}
