/*
 * Static fields carry state between scenes: where to go next, the game mode in paramInt, and run
 * counters. On the Loading scene, Start begins an async load of targetSceneName, so callers set
 * that field before loading "Loading".
 */
using UnityEngine;
using System.Collections;

public class LoadingController : MonoBehaviour {
	public static string targetSceneName = "LevelMain";
    /// <summary>
    /// Read by the dialog controllers as 1 time attack, 2 nightmare, and classic for 0 or any other
    /// value.
    /// </summary>
    public static int paramInt = 0;
	public static int score = 30;
	
	public static int level = 0;
	
	public static int currentLevel=0;
    public static ulong totalScore =0;
    public static int currentGameOverCount = 0;
    public static int currentGameStageClearCount = 0;
    public static int stopCount = 0;
    public static int effectCount;
    public static int currentGameCount = 0;

    public static PlayStatus gameStatus;
	// Use this for initialization
	void Start () {
		StartCoroutine(LoadScene());
	}

	
	System.Collections.IEnumerator LoadScene()
	{
		AsyncOperation async = Application.LoadLevelAsync(targetSceneName);
		// Yielding on the AsyncOperation resumes the coroutine only once the target scene has
		// finished loading.
		yield return async;
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Home))
        {
            // Uses Unity's Android bridge; the current activity must have a method
            // "showBannerFlag" taking one string.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("showBannerFlag", "");
        }
	}

 
}
