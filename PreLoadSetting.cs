/*
 * Runs in Awake, before any Start, to set named scene objects to their opening state: the
 * stage-clear, popup-menu and game-over panels and the test and log objects are deactivated.
 * GameObject.Find returns only active objects, so anything missing or already inactive is skipped.
 */
using UnityEngine;

public class PreLoadSetting : MonoBehaviour
{
	public PreLoadSetting ()
	{

	}


	void Awake ()
	{
		GameObject goPanelStageClear = null;
		goPanelStageClear = GameObject.Find ("Panel-StageClear");
		if (null != goPanelStageClear) {
			goPanelStageClear.SetActive (false);
		}

		GameObject goPanelMenu = null;
		goPanelMenu = GameObject.Find ("Panel-PopupMenu");
		if (null != goPanelMenu) {
			goPanelMenu.SetActive (false);
		}

		GameObject goPanelGameOver = null;
		goPanelGameOver = GameObject.Find ("Panel-GameOver");
		if (null != goPanelGameOver) {
			goPanelGameOver.SetActive (false);
		}

		GameObject goPanelButtonSwitch = null;
		goPanelButtonSwitch = GameObject.Find ("__Panel-ButtonSwitcher");
		if (null != goPanelButtonSwitch) {
			// Moves the switcher to x = 0 and y = 0 and flips the sign of its z, e.g. a local z of
			// 5 becomes -5.
			goPanelButtonSwitch.transform.localPosition = new Vector3 (0, 0, 0 - goPanelButtonSwitch.transform.localPosition.z);
		}

		GameObject goTestBtn = null;
		goTestBtn = GameObject.Find ("Button_ByAnyTest");
		if (null != goTestBtn) {
			goTestBtn.SetActive (false);
		}

		goTestBtn = GameObject.Find ("TestButtonsA");
		if (null != goTestBtn) {
			goTestBtn.SetActive (false);
		}

		goTestBtn = GameObject.Find ("Panel-Log");
		if (null != goTestBtn) {
			goTestBtn.SetActive (false);
		}

	}

}
