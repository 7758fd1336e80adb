/*
 * Runs the game-over dialog for the mode in LoadingController.paramInt, where 1 picks the
 * time-attack board, 2 the nightmare board and any other value the classic board. Awake registers
 * one static instance and caches the labels, and OnEnable fills them from UserDataController and
 * brings the dialog group into view. OnDisable moves the group back off-screen.
 * OnSubmitScoreAndQuitGame records the typed name and score on the board, saves it, and goes
 * through the Loading scene back to "mainMenu".
 */
using UnityEngine;
using System.Collections;

public class DialogGameOverController : MonoBehaviour {

    public AudioClip audioClip;

    UILabel labLevel;
	UILabel labScore;
    UILabel labTotalTime;
    UILabel labInfo;
    UIInput txtInput;

    public float volume = 1.0f;
    public float pitch = 1.0f;

    Transform transGameOver;
    Transform transNameInput;
    /// <summary>
    /// Set by the first Awake to run; any later copy removes itself, so Instance always returns
    /// that first component.
    /// </summary>
    static DialogGameOverController instance = null;

    public void PlayGameOverSound()
    {
        NGUITools.PlaySound(audioClip, volume, pitch);
    }

    public static DialogGameOverController Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            // Destroy(this) removes only this component, not the game object it sits on.
            Destroy(this);
            return;
        }

        instance = this;

        // FindChild looks only at direct children by name; if "Group-NormalGameOver" is missing it
        // returns null and the next line throws.
        transGameOver = gameObject.transform.FindChild("Group-NormalGameOver");

        labScore = transGameOver.FindChild("Label-HighScoreInfo").GetComponent<UILabel>();
        labLevel = transGameOver.FindChild("Label-HighLevelInfo").GetComponent<UILabel>();
        labTotalTime = transGameOver.FindChild("Label-TotalTimeInfo").GetComponent<UILabel>();
        // GetComponentInChildren also checks this object itself and returns the first UIInput it
        // finds.
        txtInput = gameObject.GetComponentInChildren<UIInput>();


        // Placeholder texts, shown only if OnEnable returns early because no UserDataController
        // exists yet.
        labScore.text = "score";
        labLevel.text = "level";
        labTotalTime.text = "time";
    }


	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    void OnDisable()
    {
        // The check covers a duplicate whose Awake returned before this field was set.
        if (null != transGameOver)
        {
            transGameOver.localPosition = new Vector3(-5000.0f, 0.0f, 0.0f);
        }
    }

    //=============================================
    //ranking

    
    public int GetCurrentRank()
    {
        SyvolinLocalLeaderboard tlb = null;
        // Each board is built with the second argument 20; an unknown paramInt such as 5 falls
        // back to the classic file.
        if (LoadingController.paramInt == 0)
            tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20);
        else if (LoadingController.paramInt == 1)
            tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_TIMEATTACK, 20);
        else if (LoadingController.paramInt == 2)
            tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_NIGHTMARE, 20);
        else tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20);

        // The board is loaded from its file before it is asked for a rank, so the rank is measured
        // against saved entries.
        tlb.InitDataWithFileName();
        int rank = tlb.GetRankWithScore(UserDataController.Instance.CurrentGameScore);
        

        return rank;
    }

    void OnEnable()
    {
        if (null == UserDataController.Instance)
            return;

        PlayGameOverSound();

        // CurrentGameLevel counts from zero, so a stored 4 shows as "5".
        labLevel.text = (UserDataController.Instance.CurrentGameLevel+1).ToString();
		
        // The board of the mode played, chosen by paramInt as in GetCurrentRank.
        SyvolinLocalLeaderboard tlb = new SyvolinLocalLeaderboard(LoadingController.paramInt == 1 ? Const.FILE_LEADERBOARD_TIMEATTACK
            : LoadingController.paramInt == 2 ? Const.FILE_LEADERBOARD_NIGHTMARE : Const.FILE_LEADERBOARD_CLASSIC, 20);
		// The score is added and saved only when it is above the entry at index 0; an equal score
		// writes nothing.
		if (tlb.GetScoreByIndex(0) < UserDataController.Instance.CurrentGameScore)
		{
			tlb.AddNewRecord(UserDataController.Instance.CurrentGameScore,"ElleLia");
			tlb.SaveDataToFile(string.Empty);
		}		
				
        labScore.text = UserDataController.Instance.CurrentGameScore.ToString();
        Debug.Log("OnEnable");

        // The label is filled from the index-0 score, read after the possible add, so a new record
        // shows here at once.
        labTotalTime.text = "" + tlb.GetScoreByIndex(0);

         // Puts the group back at the origin, undoing the -5000 x offset set in OnDisable.
         transGameOver.localPosition = Vector3.zero;

    }

    IEnumerator OnSubmitScoreAndQuitGame()
    {
        SyvolinLocalLeaderboard tlb = null;
        if (LoadingController.paramInt == 0)
            tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20);
        else if (LoadingController.paramInt == 1)
            tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_TIMEATTACK, 20);
        else if (LoadingController.paramInt == 2)
            tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_NIGHTMARE, 20);
        else tlb = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20);



        // An empty name is replaced by "NO NAME", and that text is both saved to the board and
        // remembered in PlayerPrefs.
        if (txtInput.text.Length == 0)
            txtInput.text = "NO NAME";
        PlayerPrefs.SetString("defaultUserName", txtInput.text);

        

        tlb.AddNewRecord(UserDataController.Instance.CurrentGameScore, txtInput.text);
        tlb.SaveDataToFile(string.Empty);

        // After the short wait all iTween tweens are stopped, so none keep running while the scene
        // changes; the Loading scene then loads targetSceneName.
        yield return new WaitForSeconds(0.12345f);
        iTween.Stop();
        LoadingController.targetSceneName = "mainMenu";
        Application.LoadLevel("Loading");
    }

    void OnSubmit()
    {
    }
}
