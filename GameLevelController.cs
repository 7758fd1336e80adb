/*
 * Runs one play scene: it picks the board size for each level, fits the cameras to the screen's
 * aspect ratio, plays the mode's music and moves the shared LoadingController.gameStatus through
 * the play, pause, clear and fail states. Start fixes the cameras and calls EnterGameWithLevel,
 * which sizes the board through BunTableController and starts a round with UserDataController.
 * Clearing a stage then runs OnGameStageClear, OnStageClearShowed and OnStageClearHided, which
 * calls EnterNextLevel. Quitting sets LoadingController.targetSceneName before loading the
 * "Loading" scene. Some events also call methods on the Android activity through the UnityPlayer
 * bridge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLevelController : MonoBehaviour
{
	/// <summary>
	/// Each mode has an A and a B track; PlayMusicByModeAndLevel uses A on even levels and B on odd
	/// levels.
	/// </summary>
	public AudioClip audioClipMusicNormalA;
	public AudioClip audioClipMusicNormalB;
	
	public AudioClip audioClipMusicTimeA;
	public AudioClip audioClipMusicTimeB;
	
	public AudioClip audioClipMusicNightmareA;
	public AudioClip audioClipMusicNightmareB;
	
	/// <summary>
	/// Index into gsItems; EnterGameWithLevel and EnterNextLevel recompute it as
	/// LoadingController.paramInt + 2, plus 3 on certain levels.
	/// </summary>
	public int nowGridIndex = 2;
	/// <summary>
	/// Awake divides each entry's grid width by this to get its bunScale.
	/// </summary>
	public int normalBunWidth = 82;
	public int normalBoardBottomPos = 0;
	/// <summary>
	/// Awake subtracts twice normalBoardWidth from this and splits the rest over an entry's
	/// columns: (640 - 5*2) = 630, so 5 columns give a grid width of 126.
	/// </summary>
	public int normalScreenWidth = 640;
	public int normalBoardWidth = 5;
	/// <summary>
	/// Shared static table of board sizes, indices 0 to 6. Awake rewrites gridWidth and bunScale in
	/// every entry, so the values passed to the constructors are not the ones used during play.
	/// </summary>
	public static GameSizeItem[] gsItems = new GameSizeItem[7] {
		new GameSizeItem(5,5,120f,0.46875f, 3),
		new GameSizeItem(6,6,100f,0.390625f, 4),
		new GameSizeItem(5,5,85.71429f,0.33482143f,5),
		new GameSizeItem(6,6,85.71429f,0.33482143f,6),
		new GameSizeItem(7,7,85.71429f,0.33482143f,7),
		
		new GameSizeItem(5,5,85.71429f,0.33482143f,6),
		new GameSizeItem(6,6,85.71429f,0.33482143f,7),
	};
	
	// Private Static Member
	private static GameLevelController instance = null;
	
	/// <summary>
	/// Read through GameCamera; Start fits the scene's cameras through Camera.allCameras, not
	/// through this field.
	/// </summary>
	public Camera gameCamera2D = null;

	public GameObject panelStageClear;
	public GameObject panelGameMenu;
	public GameObject panelGameOver;
	public GameObject panelButtonSuspend;
	
	/// <summary>
	/// Found and cached only by SetEnableMenuButton; until then Update ignores the Menu and Escape
	/// keys for opening the menu.
	/// </summary>
	private GameObject goBtnMenu = null;
	
	/// <summary>
	/// Picks the clip by mode (paramInt 0, 1, anything else) and level parity. Level 3 in mode 1
	/// gives audioClipMusicTimeB at volume 0.75; level 4 in mode 0 gives audioClipMusicNormalA at
	/// 0.95. Looping is set before Play so the track repeats.
	/// </summary>
	public void PlayMusicByModeAndLevel()
	{
		this.audio.loop = true;
		if(LoadingController.paramInt == 0)
		{
			if(UserDataController.Instance.CurrentGameLevel%2 == 0)
			{
				this.audio.volume = 0.95f;
				this.audio.clip = this.audioClipMusicNormalA;
			}
			else
			{
				this.audio.volume = 0.85f;
				this.audio.clip = this.audioClipMusicNormalB;
			}
		}
		else if(LoadingController.paramInt == 1)
		{
			if(UserDataController.Instance.CurrentGameLevel%2 == 0)
			{
				this.audio.volume = 0.75f;
				this.audio.clip = this.audioClipMusicTimeA;
			}
			else
			{
				this.audio.volume = 0.75f;
				this.audio.clip = this.audioClipMusicTimeB;
			}
		}
		else 
		{
			if(UserDataController.Instance.CurrentGameLevel%2 == 0)
			{
				this.audio.volume = 0.85f;
				this.audio.clip = this.audioClipMusicNightmareA;
			}
			else
			{
				this.audio.volume = 0.999f;
				this.audio.clip = this.audioClipMusicNightmareB;
			}
		}
		
		this.audio.Play();
	}
	
	public void StopMusic()
	{
		this.audio.Stop();
	}
	
	/// <summary>
	/// Set by Awake; null until the first instance wakes up.
	/// </summary>
	public static GameLevelController Instance
	{
		get
		{
			return GameLevelController.instance;
		}
	}
	
	public Camera GameCamera
	{
		get
		{
			return this.gameCamera2D;
		}
	}
	
	public int NowGridLevel
	{
		get
		{
			return this.nowGridIndex;
		}
	}
	
	// Use this for initialization
	void Awake()
	{
		// A second controller removes only its own component, not its GameObject, and returns
		// before touching gsItems or the frame rate.
		if (GameLevelController.instance != null && GameLevelController.instance != this) 
		{
			UnityEngine.Object.Destroy (this);
			return;
		} 
		else 
		{
			GameLevelController.instance = this;
		}
		
		for (int i=0; i<GameLevelController.gsItems.Length; ++i) 
		{
			
			// Because gsItems is static, these values stay in effect across later scene loads
			// until the next Awake recomputes them.
			GameLevelController.gsItems[i].gridWidth = (normalScreenWidth - normalBoardWidth*2)/GameLevelController.gsItems[i].columns;
			
			GameLevelController.gsItems[i].bunScale = GameLevelController.gsItems[i].gridWidth / normalBunWidth;
			
		}
		Application.targetFrameRate = 60;
	}
	
	void Start() 
	{
		// An optional on-screen label; if it is absent, the aspect-ratio text below is only built
		// and not shown.
		GameObject go = GameObject.Find("TestNumberC");
		UILabel ul = null;
		if(null != go)
		{
			ul = go.GetComponent<UILabel>();
		}
		
		// Defaults used by the 3:2, 4:3, 5:4 and unknown cases, which set no values of their own;
		// the 3D game camera then moves to z = 0.
		var _targetFOV = 60f;
		var _targetCameraZPosOffset = 0f;
		ScreenAspectRatio sar = SyvolinHelper.GetScreenAspectRatio ();
		switch(sar)
		{
		case ScreenAspectRatio.AR_16_10_1920x1200:
			string strAR_16_10_1920x1200 = "Android 16:10 W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString(); 
			if(null != ul)
			{
				ul.text = strAR_16_10_1920x1200;
			}
			
			_targetFOV = 63.25f;
			_targetCameraZPosOffset = -30.6f;
			break;
		case ScreenAspectRatio.AR_16_9_1024x600:
			string strAR_16_9_1024x600 = "Android 1024x600 W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString(); 
			if(null != ul)
			{
				ul.text = strAR_16_9_1024x600;
			}
			
			_targetFOV = 66.5f;
			_targetCameraZPosOffset = -62f;
			break;
		case ScreenAspectRatio.AR_16_9_854x480_960x540_1280x720_1920x1080_1024x576:
			string strAR_16_9_854x480 = "Android 16:9 W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString(); 
			if(null != ul)
			{
				ul.text = strAR_16_9_854x480;
			}
			
			_targetFOV = 68.8f;
			_targetCameraZPosOffset = -84f;
			break;
		case ScreenAspectRatio.AR_3_2_480x320_960x640:
			string strAR_3_2_480x320 = "Android 3:2 W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString(); 
			if(null != ul)
			{
				ul.text = strAR_3_2_480x320;
			}
			break;
		case ScreenAspectRatio.AR_4_3_640x480_1024x768:
			string strAR_4_3_640x480 = "Android 4:3 W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString(); 
			if(null != ul)
			{
				ul.text = strAR_4_3_640x480;
			}
			break;
		case ScreenAspectRatio.AR_5_4_1280x1024:
			string strAR_5_4_1280x1024 = "Android 5:4 W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString(); 
			if(null != ul)
			{
				ul.text = strAR_5_4_1280x1024;
			}
			break;
		case ScreenAspectRatio.AR_5_3_800x480:
			string strAR_5_3_800x480 = "Android 5:3 W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString(); 
			if(null != ul)
			{
				ul.text = strAR_5_3_800x480;
			}
			
			_targetFOV = 65.4f;
			_targetCameraZPosOffset = -52f;
			break;
		default:
			string strDefault = "Android Unknown W=" 
				+ Screen.width.ToString() + " H=" + Screen.height.ToString();
			SyvolinDebug.Log("Screen = " + strDefault);
			if(null != ul)
			{
				ul.text = strDefault;
			}
			break;
		}
		
		// The camera named "Camera-Game-3D" gets the z offset while keeping its x and y. Every
		// other camera gets the new field of view.
		Camera[] cams = Camera.allCameras;
		foreach(Camera cam in cams)
		{
			if(cam.name.Equals("Camera-Game-3D"))
			{
				var pos = cam.transform.position;
				cam.transform.position = new Vector3(pos.x, pos.y, _targetCameraZPosOffset);
			}
			else
			{
				cam.fieldOfView = _targetFOV;
			}
		}
		
		nowGridIndex = 2;
		
		// The level chosen before the scene loaded becomes the current level before the first
		// round starts.
		UserDataController.Instance.CurrentGameLevel = LoadingController.level;
		
		this.EnterGameWithLevel(UserDataController.Instance.CurrentGameLevel);
	}
	
	void Update()
	{
		// Both keys act only after SetEnableMenuButton has found the menu button group.
		if (Input.GetKeyDown (KeyCode.Menu)) 
		{
			if (null != goBtnMenu) {
				SyvolinHelper.CallAnimationOnClickWihtUIButton ("Button_ShowMenu");
			}
		}
		else if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			// GameObject.Find returns only active objects, so a found menu is already open and
			// Escape closes it. If no open menu is found, Escape opens it.
			GameObject goMenu = GameObject.Find("Panel-PopupMenu");
			if(null != goMenu)
			{
				if(goMenu.activeSelf)
				{
					SyvolinHelper.CallAnimationOnClickWihtUIButton ("Button-Continue-CloseX");
				}
			}
			else if (null != goBtnMenu) {
				SyvolinHelper.CallAnimationOnClickWihtUIButton ("Button_ShowMenu");
			}
		}
	}

	/// <summary>
	/// Looks the camera up by name on every call; if it is missing, nothing changes.
	/// </summary>
	public void SetEnableFrontCamera(bool isEnabled)
	{
		var cam = GameObject.Find ("Camera-UIRoot3D-Front");
		if (null != cam) {
			var c = cam.GetComponent<Camera>();
			if(null != c)
			{
				c.enabled = isEnabled;
			}
		}
	}
	
	/// <summary>
	/// Returns false both when the camera is disabled and when it cannot be found.
	/// </summary>
	public bool GetFrontCameraEnable(){
		var cam = GameObject.Find ("Camera-UIRoot3D-Front");
		if (null != cam) {
			var c = cam.GetComponent<Camera>();
			if(null != c)
			{
				return c.enabled;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Searches by name only until the group is found once; after that, the cached reference is
	/// reused even while the group is inactive.
	/// </summary>
	public void SetEnableMenuButton(bool isEnable)
	{
		if(null == goBtnMenu)
		{
			goBtnMenu = GameObject.Find ("Group-GameButtonSuspend");
		}
		
		if (null != goBtnMenu) 
		{
			goBtnMenu.SetActive(isEnable);
		}
	}
	
	public void GamePause_()
	{
		// Leaves the state alone if it is already paused or pausing, so repeat calls do not save
		// again or pause tweens twice.
		if (LoadingController.gameStatus == PlayStatus.pause || LoadingController.gameStatus == PlayStatus.pausing) {
			return;
		}
		
		LoadingController.gameStatus = PlayStatus.pausing;
		
		UserDataController.Instance.SetGamePaused ();
		
		iTween.Pause();
	}

	public void GameResume_()
	{
		// Runs only from pause or pausing, so calling it during play or after a clear does
		// nothing.
		if (LoadingController.gameStatus != PlayStatus.pause && LoadingController.gameStatus != PlayStatus.pausing) {
			return;
		}
		
		LoadingController.gameStatus = PlayStatus.playing;
		
		iTween.Resume();
	}
	
	/// <summary>
	/// Saves the stars, shows the clear panel once and marks the state as clearing, then clears the
	/// board. On every second finished game, counting clears and game-overs together, it calls the
	/// Android showTableScreen. It always ends with gameStop.
	/// </summary>
	public void OnGameStageClear()
	{
		Debug.Log ("OnGameStageClear123");
		
		BunTableController.Instance.PlayEffectByStageClearBegin ();
		
		UserDataController.Instance.SaveUserDataAndLevelStar ();
		
		// If the panel is already visible, the show animation and the status change are skipped,
		// but the saving, counting and Android calls still run.
		if (!this.panelStageClear.activeSelf)
		{
			LoadingController.gameStatus = PlayStatus.clearing;

			SetEnableFrontCamera(true);
			SyvolinHelper.CallAnimationOnClickWihtUIButton ("Button-StageClear_Show");
		}
		BunTableController.Instance.BunDisappear ();
		
		++LoadingController.currentGameStageClearCount;
		++LoadingController.currentGameCount;
		if(LoadingController.currentGameStageClearCount%2 == 0)
		{
		}
		
		if(LoadingController.currentGameCount%2 == 0)
		{
			showTableScreen();
		}
		
		gameStop();
	}
	
	public void OnGameTableLoaded()
	{
		BunTableController.Instance.PlayEffectByTableLoaded ();
		
		this.PlayMusicByModeAndLevel();
		
		SetEnableFrontCamera(false);
		
		// Enables the menu button through the coroutine with a zero delay.
		StartCoroutine(this.SetEnableMainButtonByDelay(true, 0.0f));
	}
	
	private IEnumerator SetEnableMainButtonByDelay(bool enabled, float delay)
	{
		yield return new WaitForSeconds(delay);
		SetEnableMenuButton(enabled);
	}
	
	public void OnGameTableUnloaded_()
	{
		
	}
	
	/// <summary>
	/// Called when the clear panel finishes hiding: it saves the stars, marks the stage as cleared,
	/// tells the activity to resume and loads the next level.
	/// </summary>
	public void OnStageClearHided()
	{
		UserDataController.Instance.SaveGameStar();
		
		LoadingController.gameStatus = PlayStatus.cleared;

		gameResume();
		
		EnterNextLevel();
	}
	
	public void OnStageClearShowed()
	{
		iTween.Stop();
		
		DialogStageClearController.Instance.OnDialogAnimationStop ();
	}
	
	/// <summary>
	/// Same flow as OnGameStageClear, except the status is set to fail whether or not the panel is
	/// already visible, and the game-over panel is shown.
	/// </summary>
	public void OnGameOver()
	{
		UserDataController.Instance.SaveUserDataAndLevelStar ();
		
		LoadingController.gameStatus = PlayStatus.fail;
		if (!this.panelGameOver.activeSelf)
		{
			SetEnableFrontCamera(true);
			SyvolinHelper.CallAnimationOnClickWihtUIButton ("Button-GameOver_Show");
		}
		BunTableController.Instance.BunDisappear ();
		
		++LoadingController.currentGameOverCount;
		++LoadingController.currentGameCount;
		
		if(LoadingController.currentGameOverCount%2 == 0)
		{

		}
		
		if(LoadingController.currentGameCount%2 == 0)
		{
			showTableScreen();
		}
		
		gameStop();
	}

	public void OnGameOverShowed()
	{
		iTween.Stop();
	}
	
	public void OnGameOverHided()
	{
		SyvolinDebug.Log ("OnGameOverHided iTween.Count=" + iTween.Count());
	}
	
	public void OnPopupMenuShowed()
	{

	}
	
	/// <summary>
	/// Closing the popup hides the front camera, leaves the state as playing, restarts the music
	/// from the start and tells the activity to resume.
	/// </summary>
	public void OnPopupMenuHided()
	{
		SetEnableFrontCamera(false);
		
		LoadingController.gameStatus = PlayStatus.paused;
		LoadingController.gameStatus = PlayStatus.playing;
	
		this.PlayMusicByModeAndLevel ();
		
		gameResume();
	}
	
	public void OnButtonClick_GetOneTip()
	{
		BunTableController.Instance.LetsTipByCount (2);
	}
	
	/// <summary>
	/// Once the tutorial check passes, it pauses the state and stops the music; otherwise it hides
	/// the popup menu. Every third press counts toward showTableScreen, and every press calls
	/// gameStop.
	/// </summary>
	public void OnButtonClick_ShowMenu()
	{
		if (IsEduOver ()) 
		{
			if(!GetFrontCameraEnable())
			{
				SetEnableFrontCamera(true);
			}
			
			LoadingController.gameStatus = PlayStatus.pause;
			
			StopMusic();
		}
		else
		{
			GameObject goMenu = GameObject.Find("Panel-PopupMenu");
			if(null != goMenu)
			{
				goMenu.SetActive (false);
			}
		}
		
		++LoadingController.stopCount;
		
		if(LoadingController.stopCount%3 == 0)
		{
			showTableScreen();
		}
		gameStop();
	}
	
	/// <summary>
	/// Returns false only when all three hold: level 0, score 0, and the tutorial not yet checked.
	/// </summary>
	public bool IsEduOver()
	{
		if (UserDataController.Instance.CurrentGameLevel == 0 
			&& UserDataController.Instance.GameScore == 0 
			&& !BunTableController.Instance.IsCheckedEdu)
		{
			return false;
		}
		
		return true;
	}
	
	public void OnGameTimeOut()
	{
		
	}
	
	private void OnSliderChange(float val)
	{
		
	}
	
	public void EnterGameWithLevel(int level)
	{
		// paramInt 0, 1 and 2 give indices 2, 3 and 4. The +3 jump below applies only to modes 0
		// and 1 and gives 5 or 6, which stays within the seven entries.
		nowGridIndex = LoadingController.paramInt + 2;
		
		if(LoadingController.paramInt < 2)
		{
			
			// Compares the level one higher than the current one. Current level 22 gives lv 23,
			// which matches, so in mode 0 the index becomes 2 + 3 = 5.
			int lv = UserDataController.Instance.CurrentGameLevel+1;
			switch( lv ){
			case 12:
			case 23:
			case 34:
			case 45:
			case 56:
			case 67:
			case 78:
			case 89:
			case 100:
			case 111:
			case 120:
				nowGridIndex = nowGridIndex + 3;
				break;
			default:
				break;
			}
		}
		
		GameSizeItem gsItem = GameLevelController.gsItems[nowGridIndex];
		
		BunTableController.Instance.SetGameTableSize(gsItem);

		// Every branch sets the same 180-second length.
		if (LoadingController.paramInt == 0) {
			UserDataController.Instance.TimeFullLength = 180f;
		} else if (LoadingController.paramInt == 1) {
			UserDataController.Instance.TimeFullLength = 180f;
		} else if (LoadingController.paramInt == 2) {
			UserDataController.Instance.TimeFullLength = 180f;
		} else {
			UserDataController.Instance.TimeFullLength = 180f;
		}
		
		// The board is sized before BeginNewGame and shown and started after it; the status
		// becomes playing only once the table is running.
		UserDataController.Instance.BeginNewGame (gsItem, level);
		
		BunTableController.Instance.ShowGameTable ();
		BunTableController.Instance.StartGameTable ();
		
		LoadingController.gameStatus = PlayStatus.playing;
	}
	
	public void EnterNextLevel()
	{
		// Sets the loading state first, so this counts as an active state until EnterGameWithLevel
		// sets playing.
		LoadingController.gameStatus = PlayStatus.loading;

		// Computed from the level before the increment below. EnterGameWithLevel repeats the
		// calculation after the increment, and its SetGameTableSize call is the last one made.
		nowGridIndex = LoadingController.paramInt + 2;
		
		if(LoadingController.paramInt < 2)
		{
			
			int lv = UserDataController.Instance.CurrentGameLevel+1;
			switch( lv ){
			case 12:
			case 23:
			case 34:
			case 45:
			case 56:
			case 67:
			case 78:
			case 89:
			case 100:
			case 111:
			case 120:
				nowGridIndex = nowGridIndex + 3;
				break;
			default:
				break;
			}
		}
		
		GameSizeItem gsItem = GameLevelController.gsItems[nowGridIndex];
		
		BunTableController.Instance.SetGameTableSize(gsItem);
		
		UserDataController.Instance.CurrentSizeDef = gsItem;
		
		++UserDataController.Instance.CurrentGameLevel;
		
		this.EnterGameWithLevel(UserDataController.Instance.CurrentGameLevel);
		
		if( ( UserDataController.Instance.CurrentGameLevel + 1 ) % 2 == 0 )
		{
		}

	}
	
	private void SaveAndQuitGameWithPlaying()
	{
		// The board is saved to file only when the current score is not zero. Either way, tweens
		// stop and the "Loading" scene loads with "LevelMain" as its target.
		if(UserDataController.Instance.CurrentGameScore != 0)
		{
			
			BunTableController.Instance.SaveCurrentStatusToFile (false);
			
		}
		
		iTween.Stop ();
		
		LoadingController.targetSceneName = "LevelMain";
		
		Application.LoadLevel ("Loading");
	}
	
	private void SaveAndQuitGame()
	{
		LoadingController.gameStatus = PlayStatus.paused;
		LoadingController.gameStatus = PlayStatus.loading;
		
		iTween.Stop ();
		
		// The lines after Application.LoadLevel still run in this call, so the current level is
		// saved under "lastplay" as a string.
		new LevelStart ().Start ();
		
		gameResume();

		LoadingController.currentLevel = UserDataController.Instance.CurrentGameLevel;
		
		LoadingController.targetSceneName = "LevelSubitem";
		
		Application.LoadLevel ("Loading");
		
		PlayerPrefs.SetString("lastplay",string.Empty+UserDataController.Instance.CurrentGameLevel);
	}
	
	/// <summary>
	/// Saves the stars under the clear state before running the normal save-and-quit path, which
	/// then sets paused and loading.
	/// </summary>
	private void SaveAndQuitGameStageClear()
	{
		LoadingController.gameStatus = PlayStatus.clear;
		
		UserDataController.Instance.SaveGameStar ();
		
		SaveAndQuitGame ();
	}
	
	private void QuitGame()
	{
		LoadingController.gameStatus = PlayStatus.paused;
		LoadingController.gameStatus = PlayStatus.loading;
		
		iTween.Stop ();
		gameResume();
		// Passes the current level back through LoadingController.level, which Start reads when
		// the game scene loads again.
		LoadingController.level = UserDataController.Instance.CurrentGameLevel;
		
		LoadingController.targetSceneName = "EasyClixClassic";
		
		Application.LoadLevel ("Loading");
	}
	
	private void RemoteMsgByApplicationDidEnterBackground(string param)
	{
		SyvolinDebug.Log ("RemoteMsgByApplicationDidEnterBackground");
	}
	
	/// <summary>
	/// Going to the background schedules a 24-hour local notification. Coming back deletes the
	/// continue file for the current mode, and any paramInt other than 1 or 2 uses the classic
	/// file.
	/// </summary>
	private void OnApplicationPause( bool pause )
	{
		if (pause)
		{
			SyvolinHelper.SetOneLocalNotificationBy24hours ();
		}else{
			GameStatusSaverLoader gssl = null;
			
			if(LoadingController.paramInt == 0)
			{
				gssl = new GameStatusSaverLoader (Const.FILE_RECORD_CLASSIC);
			}
			else if(LoadingController.paramInt == 1)
			{
				gssl = new GameStatusSaverLoader (Const.FILE_RECORD_TIMEATTACK);
			}
			else if(LoadingController.paramInt == 2)
			{
				gssl = new GameStatusSaverLoader (Const.FILE_RECORD_NIGHTMARE);
			}
			else
			{
				gssl = new GameStatusSaverLoader (Const.FILE_RECORD_CLASSIC);
			}
			
			gssl.RemoveContinueFile ();
		}
	}
	
	#region test code
	
	public void ButtonReloadTable()
	{
		BunTableController.Instance.ReloadGameTable ();
	}
	
	/// <summary>
	/// Each call creates a new AndroidJavaClass for UnityPlayer and calls the named method on the
	/// current activity with an empty string. gameStop and gameResume work the same way, and all
	/// three need the Android player.
	/// </summary>
	public void showTableScreen()
	{
		
		AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject jo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
		
		jo.Call("showTableScreen", "");
	}
	
	public void gameStop()
	{
		AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject jo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
		
		jo.Call("gameStop", "");
	}
	
	public void gameResume()
	{
		AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		
		AndroidJavaObject jo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
		
		jo.Call("gameResume", "");
	}
	
	/// <summary>
	/// Waits 0.1 seconds, then asks the table for tips with a count of 10; it runs only when
	/// started as a coroutine.
	/// </summary>
	public IEnumerator ButtonSetGameBoard4()
	{
		yield return new WaitForSeconds(0.1f);
		
		BunTableController.Instance.LetsTipByCount (10);
	}
	
	/// <summary>
	/// Waits 0.1 seconds, then calls LetsTip with no count.
	/// </summary>
	public IEnumerator ButtonSetGameBoard5()
	{
		yield return new WaitForSeconds(0.1f);
		BunTableController.Instance.LetsTip();
	}
	
	public IEnumerator ButtonTest2()
	{
		yield return new WaitForSeconds(0.1f);
	}
	
	public IEnumerator ButtonTest()
	{
		yield return new WaitForSeconds(0.1f);
	}
	
	public void ButtonQuitApp()
	{
	}
	
	#endregion


}
