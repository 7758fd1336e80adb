/*
 * Runs the stage-clear dialog with a singleton set up in Awake, as in the game-over dialog.
 * OnEnable plays the clear sound and writes level and score into labels that it keeps invisible.
 * It sets the three star sprites from UserDataController.GameStar and parks the button group. When
 * OnDialogAnimationStop is called, a coroutine reveals the level and then the score with a
 * punch-scale and a sound each. It then makes the score blink, brings the buttons into place,
 * plays the clear effect, and stops the blink after about 1.2 seconds.
 */
using UnityEngine;
using System.Collections;

public class DialogStageClearController : MonoBehaviour
{
    public AudioClip audioClipStageClear;
    public AudioClip audioClipGotScore;
    public AudioClip audioClip;
    UILabel labScore;
    UILabel labLevel;
    UILabel labTime;

    /// <summary>
    /// Each widget must also carry a UISprite, because SetGameStar swaps the sprite names through
    /// GetComponent&lt;UISprite&gt;.
    /// </summary>
    UIWidget firstStar, secondStar, thirdStar;
    /// <summary>
    /// Group-StageClear-Buttons
    /// </summary>
    GameObject goButtons;
    private int intTimeRate;
    public float volume = 1.0f;
    public float pitch = 1.0f;
    static DialogStageClearController instance = null;

    public void PlayEffectByGotScore()
    {
        // base.audio is the AudioSource on this object; PlayOneShot plays at volume 0.95 on top of
        // anything it is already playing.
        base.audio.PlayOneShot(audioClipGotScore, .95F);
    }

    public void PlayEffectByStageClear()
    {
        base.audio.PlayOneShot(audioClipStageClear, .95F);
    }


    public void PlayGameClearSound()
    {
        // Plays through NGUITools with the inspector volume and pitch, unlike the two PlayOneShot
        // effects above.
        NGUITools.PlaySound(audioClip, volume, pitch);
    }

    public static DialogStageClearController Instance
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
            Destroy(this);
            return;
        }

        instance = this;

        labScore = gameObject.transform.FindChild("LabelScoreInfo").GetComponent<UILabel>();
        labLevel = gameObject.transform.FindChild("LabelLevelInfo").GetComponent<UILabel>();
        labTime = gameObject.transform.FindChild("LabelTimeInfo").GetComponent<UILabel>();

        firstStar = gameObject.transform.FindChild("Grade1").GetComponent<UIWidget>();
        secondStar = gameObject.transform.FindChild("Grade2").GetComponent<UIWidget>();
        thirdStar = gameObject.transform.FindChild("Grade3").GetComponent<UIWidget>();

        // GameObject.Find searches the whole scene for an active object by this name;
        // SetButtonEnable checks for null, so a missing group just stays unmoved.
        goButtons = GameObject.Find("Group-StageClear-Buttons");

        
        labScore.text = "score";
        labLevel.text = "level";
        labTime.text = "time";

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDisable()
    {
        // Parks the buttons so they start hidden the next time the dialog opens.
        SetButtonEnable(false);
    }

    void OnEnable()
    {
        if (null == UserDataController.Instance)
            return;


        PlayGameClearSound();
        labLevel.text = (UserDataController.Instance.CurrentGameLevel +1 ).ToString();
        labScore.text = UserDataController.Instance.CurrentGameScore.ToString();

        // Alpha 0 hides both values until PreLoadButtonsToShow sets them back to 1 one after the
        // other.
        labLevel.alpha = 0.0f;
        labScore.alpha = 0.0f;

        SetGameStar();


        // The buttons stay parked until the reveal sequence brings them in.
        SetButtonEnable(false);

    }

    public void SetGameStar()
    {
    
        // Star k gets the sprite "points_stark" when GameStar is at least k, else
        // "points_stark_1"; for example GameStar 2 lights stars 1 and 2 only. Values outside 0 to
        // 3 leave the sprites as they were.
        switch (UserDataController.Instance.GameStar)
        {
            case 0:
                firstStar.GetComponent<UISprite>().spriteName = "points_star1_1";
                secondStar.GetComponent<UISprite>().spriteName = "points_star2_1";
                thirdStar.GetComponent<UISprite>().spriteName = "points_star3_1";
                break;
            case 1:
                firstStar.GetComponent<UISprite>().spriteName = "points_star1";
                secondStar.GetComponent<UISprite>().spriteName = "points_star2_1";
                thirdStar.GetComponent<UISprite>().spriteName = "points_star3_1";
                break;
            case 2:
                firstStar.GetComponent<UISprite>().spriteName = "points_star1";
                secondStar.GetComponent<UISprite>().spriteName = "points_star2";
                thirdStar.GetComponent<UISprite>().spriteName = "points_star3_1";
                break;
            case 3:
                firstStar.GetComponent<UISprite>().spriteName = "points_star1";
                secondStar.GetComponent<UISprite>().spriteName = "points_star2";
                thirdStar.GetComponent<UISprite>().spriteName = "points_star3";
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// false pushes the group to z -8310, true puts it back at the origin.
    /// </summary>
    private void SetButtonEnable(bool isEnabled = true)
    {
        if (null != goButtons)
        {
            if (!isEnabled)
                goButtons.transform.localPosition = new Vector3(0, 0, -8310.0f);
            else goButtons.transform.localPosition = Vector3.zero;
        }
    }

    public void OnDialogAnimationStop() //Ani on NGUI stop this. The called function is
    {
        StartCoroutine(PreLoadButtonsToShow());
    }

    /// <summary>
    /// Timeline: wait 0.35 s, show level, wait 0.4567 s, show score, wait 0.4567 s, punch the score
    /// again and start the blink, show the buttons, then stop the blink 1.2345 s later, about 2.5 s
    /// in all.
    /// </summary>
    IEnumerator PreLoadButtonsToShow()
    {
        yield return new WaitForSeconds(.35f);

        float timeWait = .4567f;
        float timeAni = .2345f;

        labLevel.alpha = 1.0f;
        iTweenExtensions.PunchScale(labLevel.gameObject, new Vector3(48.0f, 48.0f, 1f), timeAni, 0f);
        PlayEffectByGotScore();
        yield return new WaitForSeconds(timeWait);
        labScore.alpha = 1.0f;
        iTweenExtensions.PunchScale(labScore.gameObject, new Vector3(48.0f, 48.0f, 1f), timeAni, 0f);
        PlayEffectByGotScore();
        yield return new WaitForSeconds(timeWait);

        // The second punch names PuchScoreToUser by string as its completion callback on this
        // object, so renaming that method breaks the link without a compile error.
        iTween.PunchScale(labScore.gameObject, iTween.Hash(
                "amount", new Vector3(48.0f, 48.0f, 1f),
                "time", timeAni,
                "oncompletetarget", this.gameObject,
                "oncomplete", "PuchScoreToUser"));

        // GetComponent returns null if the score label has no EffectByBinkMyColor, and the next
        // line then throws; the blink also does nothing unless that component has a class name
        // set.
        EffectByBinkMyColor blinker = labScore.GetComponent<EffectByBinkMyColor>();
        blinker.StartBlinkMe();

        SetButtonEnable(true);
        PlayEffectByStageClear();

        yield return new WaitForSeconds(1.2345f);
        blinker.StopBlinkMe();
    }

    void PuchScoreToUser()
    {
    }
}
