/*
 * Leaves the tutorial screen on the player's first input: on Android or iPhone a touch that moves,
 * on other platforms a "Fire1" press. Both paths set paramInt to 0 (classic), write "educated" =
 * "yes" to PlayerPrefs, and load "EasyClixClassic" through the Loading scene.
 */
using UnityEngine;

public class EducationScript : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    // Only TouchPhase.Moved acts, so a tap that never moves leaves the player on
                    // this screen.
                    case TouchPhase.Began:
                        break;
                    case TouchPhase.Canceled:
                        break;
                    case TouchPhase.Ended:
                        break;
                    case TouchPhase.Moved:
						LoadingController.paramInt = 0;
                        // Nothing is loaded; only the constructor runs, with the classic
                        // record file.
                        new GameStatusSaverLoader(Const.FILE_RECORD_CLASSIC);
                        PlayerPrefs.SetString("educated", "yes");
                        LoadingController.targetSceneName = "EasyClixClassic";
                        Application.LoadLevel("Loading");
                        break;
                    case TouchPhase.Stationary:
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            // "Fire1" is read from Unity's Input Manager, so what triggers it depends on that
            // setup.
            if (Input.GetButtonDown("Fire1"))
            {
				LoadingController.paramInt = 0;
                PlayerPrefs.SetString("educated", "yes");
                LoadingController.targetSceneName = "EasyClixClassic";
                Application.LoadLevel("Loading");
            }
        }

	}
}
