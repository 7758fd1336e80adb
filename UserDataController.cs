/*
 * Tracks one round's score, combo, level, tip count and time for a puzzle game and shows them on
 * NGUI labels and a time slider. Awake registers a single shared instance. Start finds the scene
 * widgets by name, so BeginNewGame and the score and tip methods need Start to have run first.
 * While LoadingController.gameStatus is playing, Update drains the remaining time and sets the
 * status to clear once the score reaches the level target. A repeating call every 0.1 s redraws
 * the time bar and blinks it near the end of the time.
 */
using UnityEngine;
using System.Collections;


public class UserDataController : MonoBehaviour {
	private UILabel labelComboNumber;
	private UILabel labelLevelScoreNumber;
	private UILabel labelScoreNumber;
	private UILabel labelLevelNumber;
	private UILabel labelTarget;
	private UISlider sliderTimeRemain;
	private UILabel labelUserTipCount;
	private GameObject userTipButton;
	private UISlicedSprite sliderBar;
	Color timeBarBaseColor;
	
	private ulong   gameScore = 0;
	private int		gameStar = 0;
	private int		gameLevel = 0;
	private int		gameCombo = 0;
	private ulong   gameLevelScore = 0;
	private int		userTipCount = 0;
	
	private GameSizeItem curSize = null;
	
	private int		star = 3;
	private float   timeFull = 100.0f;
	private float   timeRemain = 100.0f;
	private float	timeTotal = 0;
	
	static UserDataController instance = null;
	
	public UILabel LabelScoreNumber
	{
		get { return labelScoreNumber; }
		set { labelScoreNumber = value; }
	}
	
	public ulong GameScore
	{
		get { return gameScore; }
		set { gameScore = value; }
	}
	
	public int GameStar // for send to game start page. for display game star number.
	{
		get { return gameStar; }
		set { gameStar = value; }
	}
	
	public static UserDataController Instance
	{
		get { return instance; }
	}
	
	void Awake()
	{
		// A second copy removes only this component, not its GameObject, and the first copy stays
		// as Instance.
		if (instance != null && instance != this)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		labelLevelScoreNumber	= GameObject.Find("Label-MaxComboNumber").GetComponent<UILabel>();
		labelComboNumber		= GameObject.Find("Label-ComboNumber").GetComponent<UILabel>();
		labelScoreNumber		= GameObject.Find("Label-ScoreNumber").GetComponent<UILabel>();
		labelLevelNumber		= GameObject.Find("Label-LevelNumber").GetComponent<UILabel>();
		labelTarget				= GameObject.Find("Label-MaxNumber").GetComponent<UILabel>();
		sliderTimeRemain 		= GameObject.Find("TimeRemainBar").GetComponent<UISlider>();
		sliderBar 				= sliderTimeRemain.transform.FindChild("Foreground").GetComponent<UISlicedSprite>();
		timeBarBaseColor		= sliderBar.color;
		labelUserTipCount		= GameObject.Find("Label-TipCount").GetComponent<UILabel>();
		userTipButton			= GameObject.Find("Button_GetTip");
		
		// Replaces the colour read from the sprite just above; SetGamePaused puts the bar back to
		// this colour.
		timeBarBaseColor 		= new Color(255, 255, 255, 255);
		sliderBar.color			= timeBarBaseColor;
		
		UpdateTimeBar();
		// The direct call above draws the bar at once; the repeating call then starts after 2 s
		// and runs every 0.1 s.
		InvokeRepeating("UpdateTimeBar", 2.0f, 0.1f);
	}
	
	// Update is called once per frame
	void Update () {
		labelLevelNumber.text = (gameLevel + 1).ToString();
		if (LoadingController.gameStatus == PlayStatus.playing)
		{
			// Time drains only while playing and stops at zero; timeTotal adds up the played time
			// that the star grading uses.
			timeRemain -= Time.deltaTime;
			if (timeRemain < 0)
			{
				timeRemain = 0;
			}
			timeTotal += Time.deltaTime;
		}
		
		UpdateScoreInfo();
	}
	
	public void SetGamePaused()
	{
		SyvolinEffectByBlinkColor.SyvolinEffectStopAndRemoveFromObject(sliderBar.gameObject, true);
		sliderBar.color = timeBarBaseColor;
	}
	
	public float TimeTotalPlayed
	{
		set { timeTotal = value; }
		get { return timeTotal; }
	}
	
	public float TimeRemainLength
	{
		set { timeRemain = value; }
		get { return timeRemain; }
	}
	
	public float TimeFullLength
	{
		set { timeFull = value; }
		get { return timeFull; }
	}
	
	public GameSizeItem CurrentSizeDef
	{
		set { curSize = value; }
		get { return curSize; }
	}
	
	public int CurrentGameLevel
	{
		set { gameLevel = value; }
		get { return gameLevel; }
	}
	
	public ulong GameLevelScore
	{
		set { gameLevelScore = value; }
		get { return gameLevelScore; }
	}
	
	public ulong CurrentGameScore
	{
		set { gameScore = value; }
		get { return gameScore; }
	}
	
	public int UserTipCount
	{
		set {
			userTipCount = value;
			// Values above Const.MAX_USERTIP_COUNT are capped; the label shows one dot per tip, so
			// 3 tips show "...", and zero or a negative count shows an empty label.
			if (userTipCount >= Const.MAX_USERTIP_COUNT)
			{
				userTipCount = Const.MAX_USERTIP_COUNT;
			}
			string tipString = string.Empty;
			for (int i = 0; i < userTipCount; ++ i)
			{
				tipString += ".";
			}
			labelUserTipCount.text = tipString;
		}
		
		get { return userTipCount; }
	}
	
	/// <summary>
	/// Shrinks the object over the first two thirds of duration, then scales it back over the last
	/// third.
	/// </summary>
	IEnumerator DiminishGameObject(GameObject go, float normalScale, float minScale, float duration)
	{
		go.transform.localScale = new Vector3(normalScale, normalScale, 1);
		
		iTween.ScaleTo(go, new Vector3(minScale, minScale, 1), duration * 2.0f / 3);
		
		yield return new WaitForSeconds(duration * 2.0f / 3);
		
		iTween.ScaleTo(go, new Vector3(normalScale, normalScale, 1), duration * 1.0f / 3);
	}
	
	IEnumerator ExpansionGameObject(GameObject go, float normalScale, float maxScale, float duration)
	{
		go.transform.localScale = new Vector3(normalScale, normalScale, 1);
		
		// Grows first and shrinks after; for a duration of 0.33 it grows for 0.11 s and returns
		// over 0.22 s.
		iTween.ScaleTo(go, new Vector3(maxScale, maxScale, 1), duration * 1.0f / 3);
		
		yield return new WaitForSeconds(duration * 1.0f / 3);
		
		iTween.ScaleTo(go, new Vector3(normalScale, normalScale, 1), duration * 2.0f / 3);
	}
	
	public void ClearComboCount() {
		gameCombo = 0;
	}
	
	public void AddScoreDirect(ulong score) {
		gameScore += score;
	}
	
	public int AddScoreByBunCount(int count, int comboCount, bool isDoubled = false) {
		gameCombo = comboCount;
		// Integer product; for example a score of 10, count 3 and comboCount 2 gives 10 * 3 * 3 =
		// 90, or 180 when doubled.
		int scoreBase = LoadingController.score * count * (comboCount + 1);
		if (isDoubled) {
			scoreBase *= 2;
		}
		gameScore += (ulong)scoreBase;
		
		// Keeps the remaining time from exceeding the full length.
		if (timeRemain > timeFull) {
			timeRemain = timeFull;
		}
		
		// A combo of 5 or more grants one tip, still capped by the UserTipCount setter, and pulses
		// the tip button.
		if (comboCount >= 5)
		{
			UserTipCount += 1;
			StartCoroutine(ExpansionGameObject(userTipButton, 1.0f, 1.35f, 0.33f));
		}
		
		// Integer maths gives 25 * 216 / 100 = 54, so the score label grows from scale 25 to 54
		// and back.
		StartCoroutine(ExpansionGameObject(labelScoreNumber.gameObject, 25, 25 * 216 / 100, 0.33f));
		
		return scoreBase;
	}
	
	public void BeginNewGame(GameSizeItem cur, int level) {
		curSize = cur;
		
		timeTotal = 0;
		
		gameScore = 0;
		UserTipCount = 3;
		sliderTimeRemain.sliderValue = 1.0f;
		timeRemain = timeFull;
		gameLevel = level;
		// Mathf.Log is the natural log; with paramInt 0 and level 0 the target is 2000 + 0 +
		// ceil(693.1) = 2694, and with paramInt 1 and level 2 it is 2000 + 1000 + ceil(1000 * ln
		// 12) = 5485.
		gameLevelScore = (ulong)(2000 + 1000 * LoadingController.paramInt
		                         + Mathf.CeilToInt(1000 * Mathf.Log(2 * (LoadingController.paramInt + 1) * (level + 1))));
		
		labelScoreNumber.text = gameScore.ToString();
		labelLevelScoreNumber.text = gameLevelScore.ToString();
		labelTarget.text = gameLevelScore.ToString();
		
		GameObject animationPanel = GameObject.Find("Panel-Target").gameObject;
		Animation anim = animationPanel.GetComponent<Animation>();
		anim.Play("ShowTargetBar");
		
	}
	
	public void SaveUserDataAndLevelStar()
	{
		// Grades remaining time against played time; with 50 s played, 35 s left gives 3 stars, 25
		// s gives 2, 5 s gives 1, and 0 gives none.
		if (timeRemain >= timeTotal * 0.6) {
			star = 3;
		} else if (timeRemain >= timeTotal * 0.4) {
			star = 2;
		} else if (timeRemain > 0) {
			star = 1;
		} else {
			star = 0;
		}
		
		GameStar = star;
	}
	
	/// <summary>
	/// Stores star from the last grading, so SaveUserDataAndLevelStar has to run first; otherwise
	/// the earlier value, initially 3, is saved.
	/// </summary>
	public void SaveGameStar() {		
		GameStatusSaverLoader gameSaver = new GameStatusSaverLoader();
		gameSaver.myData.BackupUserData();
		gameSaver.SaveGameStatusToFile(false);
		
		Debug.Log("user_level:" + gameSaver.myData.nowLevel
		          + ",user_model:" + gameSaver.myData.nowModel);
		
		LevelsData levels = new LevelsData(Const.FILE_LEVEL_DATA);
		levels.InitLevelData();
		levels.SetNewItem(LoadingController.paramInt, gameLevel, gameScore, star);
		levels.SaveDataToFile(string.Empty);
		
		levels.GetDataItem(gameLevel);
	}
	
	public void CheckGameIsLevelCompleted() {
		// Changes the status only from playing, so a status set elsewhere is not overwritten.
		if (gameScore >= gameLevelScore
			&& LoadingController.gameStatus == PlayStatus.playing) {
			LoadingController.gameStatus = PlayStatus.clear;
		}
	}
	
	public void UpdateScoreInfo() {
		labelScoreNumber.text = gameScore.ToString();
		CheckGameIsLevelCompleted();
	}
	
	public void UpdateTimeBar()
	{
		labelLevelNumber.text = (gameLevel + 1).ToString();
		
		labelComboNumber.text = gameCombo.ToString();
		labelLevelScoreNumber.text = gameLevelScore.ToString();
		sliderTimeRemain.sliderValue = timeRemain / timeFull;
		
		// Blinks only between 0.1 s and one eighth of the full time, for example below 12.5 s when
		// timeFull is 100. The alert effect plays only while no blink is attached yet and the game
		// is playing.
		if (timeRemain > 0.1f && timeRemain < (timeFull / 8))
		{
			if (!SyvolinEffectByBlinkColor.SyvolinEffectIsColorBlinkedWithObject(sliderBar.gameObject)
				&& LoadingController.gameStatus == PlayStatus.playing)
			{
				BunTableController.Instance.PlayEffectByTimeAlert();
			}
			
			SyvolinEffectByBlinkColor.SyvolinEffectAttachAndBlinkColorToObject(sliderBar.gameObject, 
			                                                             0.49f, 
			                                                             "UISlicedSprite");
		}
		else
		{
			// Outside that window the blink effect is removed from the bar.
			SyvolinEffectByBlinkColor.SyvolinEffectStopAndRemoveFromObject(sliderBar.gameObject, true);
		}
	}
	
}
