/*
 * Drives the main menu. Awake loads three local leaderboards, or seeds and saves them when loading
 * fails, and caches the title and button widgets. Start hides the yes/no panels, fits the cameras
 * to the screen aspect ratio, restores the saved mute state and asks the native side for ads. The
 * remaining handlers switch which button groups and panels are active. The play handlers animate
 * the buttons, then write the chosen mode into static fields of LoadingController and LevelManager
 * before starting a level. Several actions call methods on the current Android activity through
 * AndroidJavaObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


    public class MainMenuController : MonoBehaviour
    {
        public GameObject mainTitleGroup;
        public GameObject mainButtonGroup;
        public GameObject miniButtonGropu;
        public GameObject yesOrNoContinuePanel;
        public GameObject yesOrNoExitPanel;

        private SyvolinLocalLeaderboard leaderClassic;
        private SyvolinLocalLeaderboard leaderTimeAttack;
        private SyvolinLocalLeaderboard leaderNightmare;
        private int recomcount;
        private UIWidget mainTitle;
        private UIWidget easyButton;
        private UIWidget normalButton;
        private UIWidget hardButton;
        private UIWidget easyButtonDim;
        private UIWidget normalButtonDim;
        private UIWidget hardButtonDim;

        private void Awake()
        {
            // Seed scores 1 to 20, used only when a board has no loaded data; the loops below read
            // all 20 entries.
            ulong[] nData = new ulong[]
            {
                1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
                11, 12, 13, 14, 15, 16, 17, 18, 19, 20
            };

            this.leaderClassic = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20);
            this.leaderTimeAttack = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_TIMEATTACK, 20);
            this.leaderNightmare = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_NIGHTMARE, 20);

            // Widgets are found by exact child names. A renamed child makes FindChild return null,
            // and the chained call then throws, ending the rest of Awake.
            this.mainTitle = this.mainTitleGroup.transform.FindChild("Sprite (TitleEn)").GetComponent<UIWidget>();
            this.easyButton = this.mainButtonGroup.transform.FindChild("ButtonPlay").transform.FindChild("Sprite (PlayButtonByShapeA)").GetComponent<UIWidget>();
            this.normalButton = this.mainButtonGroup.transform.FindChild("ButtonRecommend").transform.FindChild("Sprite (PlayButtonByShapeA)").GetComponent<UIWidget>();
            this.hardButton = this.mainButtonGroup.transform.FindChild("ButtonFeedback").transform.FindChild("Sprite (PlayButtonByShapeA)").GetComponent<UIWidget>();
            this.easyButtonDim = this.mainButtonGroup.transform.FindChild("ButtonPlayDim").transform.FindChild("Sprite (PlayButtonByShapeA)").GetComponent<UIWidget>();
            this.normalButtonDim = this.mainButtonGroup.transform.FindChild("ButtonRecommendDim").transform.FindChild("Sprite (PlayButtonByShapeA)").GetComponent<UIWidget>();
            this.hardButtonDim = this.mainButtonGroup.transform.FindChild("ButtonFeedbackDim").transform.FindChild("Sprite (PlayButtonByShapeA)").GetComponent<UIWidget>(); 

            // When InitDataWithFileName returns false, the board is filled with the 20 seed
            // records and saved.
            if (false == this.leaderClassic.InitDataWithFileName())
            {
                for (int i = 0; i < 20; ++i)
                {
                    this.leaderClassic.AddNewRecord(nData[i], "ElleLia");
                }

                this.leaderClassic.SaveDataToFile(string.Empty);
            }

            if (false == this.leaderTimeAttack.InitDataWithFileName())
            {
                for (int i = 0; i < 20; ++i)
                {
                    // Integer division on ulong gives 0, 0, 0, 0, 1 and so on up to 4 (20 / 5) for
                    // the last seed.
                    this.leaderTimeAttack.AddNewRecord(nData[i] / 5, "ElleLia");
                }

                this.leaderTimeAttack.SaveDataToFile(string.Empty);
            }

            if (false == this.leaderNightmare.InitDataWithFileName())
            {
                for (int i = 0; i < 20; ++i)
                {
                    // Halved seeds run 0, 1, 1, 2, 2 and so on up to 10.
                    this.leaderNightmare.AddNewRecord(nData[i] / 2, "ElleLia");
                }

                this.leaderNightmare.SaveDataToFile(string.Empty);
            }

            Application.targetFrameRate = 60;
        }


        // Use this for initialization
        private void Start()
        {            
            // The coroutine only waits one second and ends; Start does not wait for it.
            StartCoroutine(FixNGuiDisplayProblem());

            // Both confirmation panels are centred and hidden until a handler shows one.
            this.yesOrNoContinuePanel.transform.localPosition = Vector3.zero;
            this.yesOrNoContinuePanel.SetActive(false);
            this.yesOrNoExitPanel.transform.localPosition = Vector3.zero;
            this.yesOrNoExitPanel.SetActive(false);

            // These defaults stay for 3:2, 4:3, 5:4 and any unlisted ratio: a 60 degree field of
            // view and no depth shift.
            float fieldOfView = 60.0f;
            float posInZValue = 0.0f;
            ScreenAspectRatio ar = SyvolinHelper.GetScreenAspectRatio();
            switch (ar)
            {
                case ScreenAspectRatio.AR_16_10_1920x1200:
                    fieldOfView = 63.25f;
                    posInZValue = -30.6f;
                    break;
                case ScreenAspectRatio.AR_16_9_1024x600:
                    fieldOfView = 66.5f;
                    posInZValue = -62.0f;
                    break;
                case ScreenAspectRatio.AR_16_9_854x480_960x540_1280x720_1920x1080_1024x576:
                    fieldOfView = 68.8f;
                    posInZValue = -84.0f;
                    break;
                case ScreenAspectRatio.AR_3_2_480x320_960x640:
                    break;
                case ScreenAspectRatio.AR_4_3_640x480_1024x768:
                    break;
                case ScreenAspectRatio.AR_5_4_1280x1024:
                    break;
                case ScreenAspectRatio.AR_5_3_800x480:
                    fieldOfView = 65.4f;
                    posInZValue = -52.0f;
                    break;
                default:
                    break;
            }

            Camera[] cams = Camera.allCameras;
            // The camera named "Camera-NGUI3D" gets the field of view. Every other camera moves
            // along z by posInZValue, for example -84 at 1280x720. The shift adds to the current
            // position, so calling this again on the same cameras moves them again.
            foreach (Camera camera in cams)
            {
                if (camera.name.Equals("Camera-NGUI3D"))
                {
                    camera.fieldOfView = fieldOfView;
                }
                else
                {
                    Vector3 pos = camera.transform.position;
                    camera.transform.position = new Vector3(pos.x, pos.y, pos.z + posInZValue);
                }
            }
           // The banner is installed only when the native side reports none.
           if (false == XCodeFunctionCaller.ElleLia_IsAdInstalled())
            {
                XCodeFunctionCaller.ElleLia_InstallAdBanner();
            }
            


            GameObject gameObjectMute = GameObject.Find("Checkbox-Mute");
            if (null != gameObjectMute)
            {
                UICheckbox checkboxMute = gameObjectMute.GetComponent<UICheckbox>();
                if (null != checkboxMute)
                {
                    // A missing key reads as 0, meaning unmuted. The checkbox and the audio are
                    // set to match, and OnMuteActivate writes the same value back.
                    int n = PlayerPrefs.GetInt("isMuted", 0);
                    Debug.Log("n=" + n);
                    if (0 == n)
                    {
                        checkboxMute.isChecked = false;
                        OnMuteActivate(false);
                    }
                    else
                    {
                        checkboxMute.isChecked = true;
                        OnMuteActivate(true);
                    }
                }
            }

            showBanner();
        }

        /// <summary>
        /// A Chinese system language selects the _cn sprites; every other language gets the _en
        /// ones. Each dim button shows the same sprite as its normal counterpart.
        /// </summary>
        public void SetMainMenuButton()
        {
            if (SystemLanguage.Chinese == Application.systemLanguage)
            {
                this.mainTitle.GetComponent<UISprite>().spriteName = "index_title_cn";
                this.easyButton.GetComponent<UISprite>().spriteName = "index_button_easy_cn";
                this.normalButton.GetComponent<UISprite>().spriteName = "index_button_normal_cn";
                this.hardButton.GetComponent<UISprite>().spriteName = "index_button_hard_cn";
                this.easyButtonDim.GetComponent<UISprite>().spriteName = "index_button_easy_cn";
                this.normalButtonDim.GetComponent<UISprite>().spriteName = "index_button_normal_cn";
                this.hardButtonDim.GetComponent<UISprite>().spriteName = "index_button_hard_cn";
            }
            else
            {
                this.mainTitle.GetComponent<UISprite>().spriteName = "index_title_en";
                this.easyButton.GetComponent<UISprite>().spriteName = "index_button_easy_en";
                this.normalButton.GetComponent<UISprite>().spriteName = "index_button_normal_en";
                this.hardButton.GetComponent<UISprite>().spriteName = "index_button_hard_en";
                this.easyButtonDim.GetComponent<UISprite>().spriteName = "index_button_easy_en";
                this.normalButtonDim.GetComponent<UISprite>().spriteName = "index_button_normal_en";
                this.hardButtonDim.GetComponent<UISprite>().spriteName = "index_button_hard_en";
            }
        }

        /// <summary>
        /// Pause and volume are set together: muted is paused at volume 0, unmuted is running at
        /// volume 1. The state is stored as 1 or 0 under "isMuted", the key Start reads.
        /// </summary>
        private void OnMuteActivate(bool isMuted)
        {
            AudioListener.pause = isMuted;
            if(AudioListener.pause)
            {
                AudioListener.volume = 0.0f;
            }
            else
            {
                AudioListener.volume = 1.0f;
            }

            Debug.Log("OnMute=" + isMuted);
            if (isMuted)
            {
                PlayerPrefs.SetInt("isMuted", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMuted", 0);
            }
        }

        private IEnumerator FixNGuiDisplayProblem()
        {
            yield return new WaitForSeconds(1.0f);
        }

        private void messgae(string count)
        {
            // int.Parse throws on a null or non-numeric string, and recomcount then keeps its old
            // value.
            this.recomcount = int.Parse(count);            
        }

        private void Update()
        {
            // Escape calls showExitAD on the current Android activity, and Home calls
            // showBannerFlag. Escape is checked first, so if both are pressed in one frame only
            // Escape is handled.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("showExitAD", string.Empty);
            }
            else if (Input.GetKeyDown(KeyCode.Home))
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("showBannerFlag", string.Empty);
            }
        }

        private void OnDestroy()
        {            
        }

        /// <summary>
        /// Both button groups stay hidden while the exit confirmation is open;
        /// ExitGamePanelMsgCloseX shows them again.
        /// </summary>
        private void ShowExitGamePanel()
        {
            this.mainButtonGroup.SetActive(false);
            this.miniButtonGropu.SetActive(false);
            this.yesOrNoExitPanel.SetActive(true);
            this.yesOrNoExitPanel.transform.localPosition = Vector3.zero;
        }

        private void ExitGamePanelMsgCloseX()
        {
            this.mainButtonGroup.SetActive(true);
            this.miniButtonGropu.SetActive(true);
            this.yesOrNoExitPanel.SetActive(false);
        }

        private void ExitGamePanelMsgGotoYes()
        {
            MsgExitApp();
        }

        /// <summary>
        /// Answering no behaves exactly like closing the panel.
        /// </summary>
        private void ExitGamePanelMsgGotoNo()
        {
            ExitGamePanelMsgCloseX();
        }

        private void ShowLeaderboardPanel()
        {
            this.mainButtonGroup.SetActive(false);
            this.miniButtonGropu.SetActive(false);


            // The banner is removed while the leaderboard is open and LeaderboardPanelMsgCloseX
            // installs it again, so the two calls must stay paired.
            XCodeFunctionCaller.ElleLia_UninstallAdBanner();
        }

        private void LeaderboardPanelMsgCloseX()
        {
            this.mainButtonGroup.SetActive(true);
            this.miniButtonGropu.SetActive(true);              

            XCodeFunctionCaller.ElleLia_InstallAdBanner();
        }

        /// <summary>
        /// Keeps the continue file and loads the "Loading" scene with EasyClixClassic as its
        /// target.
        /// </summary>
        private void ContinuePanelMsgGotoYes()
        {            
            LoadingController.targetSceneName = "EasyClixClassic";
            Application.LoadLevel("Loading");
        }

        private void ContinuePanelMsgGotoNO()
        {
            // Chooses the record file from the mode stored in LoadingController.paramInt: 0 is
            // classic, 1 time attack, 2 nightmare, and any other value falls back to classic. That
            // file's continue data is deleted before loading. The target scene is EasyClixClassic
            // whatever the mode.
            GameStatusSaverLoader saver = null;
            LoadingController.targetSceneName = "EasyClixClassic";

            if (LoadingController.paramInt == 0)
            {
                saver = new GameStatusSaverLoader(Const.FILE_RECORD_CLASSIC);                
            }
            else if (LoadingController.paramInt == 1)
            {                
                saver = new GameStatusSaverLoader(Const.FILE_RECORD_TIMEATTACK);                
            }
            else if (LoadingController.paramInt == 2)
            {
                saver = new GameStatusSaverLoader(Const.FILE_RECORD_NIGHTMARE);                
            }
            else
            {
                saver = new GameStatusSaverLoader(Const.FILE_RECORD_CLASSIC);
            }

            saver.RemoveContinueFile();
            Application.LoadLevel("Loading");
        }

        private void ContinuePanelMsgGotoCloseX()
        {
            this.mainButtonGroup.SetActive(true);
            this.miniButtonGropu.SetActive(true);              
            this.yesOrNoContinuePanel.SetActive(false);                  
        }

        /// <summary>
        /// The handler starts a coroutine so the button animation can play before the level starts.
        /// </summary>
        private void MsgGotoPlayClassic()
        {
            StartCoroutine(GotoPlayClassic());            
        }

        private IEnumerator GotoPlayClassic()
        {
            ButtonClickAnimation();
            // The delay is 0.4 s here, 0.5 s for time attack and 0.6 s for nightmare.
            yield return new WaitForSeconds(0.4f);

            // Mode index 0 goes both to paramInt, which ContinuePanelMsgGotoNO reads to choose a
            // record file, and to clickedLevel. All these static fields are set before
            // LevelStart().Start() runs.
            LoadingController.paramInt = 0;
            LevelManager.currentChoose = ChooseLevel.SubLevel;
            LevelManager.clickedLevel = 0;
            LoadingController.score = 10;
            new LevelStart().Start();            
        }

        private void MsgGotoPlayTimeAttack()
        {
            StartCoroutine(GotoPlayTimeAttack());            
        }

        private IEnumerator GotoPlayTimeAttack()
        {
            ButtonClickAnimation();
            yield return new WaitForSeconds(0.5f);

            // Index 1 selects the time attack record file in ContinuePanelMsgGotoNO; the starting
            // score is 10, as in classic.
            LoadingController.paramInt = 1;
            LevelManager.currentChoose = ChooseLevel.SubLevel;
            LevelManager.clickedLevel = 1;
            LoadingController.score = 10;
            new LevelStart().Start();          
        }

        private void MsgGotoPlayNightmare()
        {
            StartCoroutine(GotoPlayNightmare());            
        }

        private IEnumerator GotoPlayNightmare()
        {
            ButtonClickAnimation();
            yield return new WaitForSeconds(0.6f);

            // Index 2 selects the nightmare record file in ContinuePanelMsgGotoNO.
            LoadingController.paramInt = 2;
            LevelManager.currentChoose = ChooseLevel.SubLevel;
            LevelManager.clickedLevel = 2;
            LoadingController.score = 20;   // nightmare game, it has 2-time score.
            new LevelStart().Start();            
        }

        /// <summary>
        /// Plays fixed clip names on the three dim buttons, the three main buttons and the title
        /// group. An object without an Animation component gets null from GetComponent, and the
        /// Play call then throws.
        /// </summary>
        private void ButtonClickAnimation()
        {
            GameObject eButton = this.mainButtonGroup.transform.FindChild("ButtonPlayDim").gameObject;            
            Animation eAnimation = eButton.GetComponent<Animation>();
            eAnimation.Play("ShowPlayDim");

            GameObject nButton = this.mainButtonGroup.transform.FindChild("ButtonRecommendDim").gameObject;
            Animation nAnimation = nButton.GetComponent<Animation>();
            nAnimation.Play("ShowRecommendDim");
            
            GameObject hButton = this.mainButtonGroup.transform.FindChild("ButtonFeedbackDim").gameObject;
            Animation hAnimation = hButton.GetComponent<Animation>();
            hAnimation.Play("ShowFeedbackDim");
            
            GameObject eButton2 = this.mainButtonGroup.transform.FindChild("ButtonPlay").gameObject;
            Animation eAnimation2 = eButton2.GetComponent<Animation>();
            eAnimation2.Play("ShowPlayLessen");
            
            GameObject nButton2 = this.mainButtonGroup.transform.FindChild("ButtonRecommend").gameObject;
            Animation nAnimation2 = nButton2.GetComponent<Animation>();
            nAnimation2.Play("ShowRecommendDown");
            
            GameObject hButton2 = this.mainButtonGroup.transform.FindChild("ButtonFeedback").gameObject;
            Animation hAnimation2 = hButton2.GetComponent<Animation>();
            hAnimation2.Play("ShowFeedbackDown");

            GameObject tLabel = this.mainTitleGroup.gameObject;
            Animation tAnimation = tLabel.GetComponent<Animation>();
            tAnimation.Play("ShowMainTitleUp");
        }

        /// <summary>
        /// Plays the reverse set: the title moves down and the three main buttons show again. The
        /// dim buttons are left as they are.
        /// </summary>
        private void ButtonUpAnimation()
        {
            GameObject tLabel = this.mainTitleGroup.gameObject;
            Animation tAnimation = tLabel.GetComponent<Animation>();
            tAnimation.Play("ShowMainTitleDown");
           
            GameObject eButton = this.mainButtonGroup.transform.FindChild("ButtonPlay").gameObject;
            Animation eAnimation = eButton.GetComponent<Animation>();
            eAnimation.Play("ShowPlay");
          
            GameObject nButton = this.mainButtonGroup.transform.FindChild("ButtonRecommend").gameObject;
            Animation nAnimation = nButton.GetComponent<Animation>();
            nAnimation.Play("ShowRecommend");
           
            GameObject hButton = this.mainButtonGroup.transform.FindChild("ButtonFeedback").gameObject;
            Animation hAnimation = hButton.GetComponent<Animation>();
            hAnimation.Play("ShowFeedback");
        }

        private void MsgGotoFeedback()
        {            
            // Feedback is handled entirely by the Android activity method GetFeedBack.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("GetFeedBack", string.Empty);            
        }

        private void MsgGotoLeaderboard()
        {         
            ShowLeaderboardPanel();     
        }

        private void MsgGotoMoreGame()
        {
            SyvolinHelper.GotoAllGameByElleLia();
        }

        private void MsgGotoHelp()
        {
            
        }

        private void MsgExitApp()
        {
            Application.Quit();
        }

        private void OnApplicationPause(bool pause)
        {
            // A local notification is scheduled each time the app goes to the background; resuming
            // does nothing.
            if (true == pause)
            {
                SyvolinHelper.SetOneLocalNotificationBy24hours();
            }
        }

        public void showBanner()
        {

            // Like the other native calls, this goes through UnityPlayer.currentActivity and
            // passes an empty string argument.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("showBanner", string.Empty);

        }
}
