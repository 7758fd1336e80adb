/*
 * Highlights a cell's frame with two looping iTween value tweens that call SetSpriteColor on the
 * frame sprite and SetSpriteAlpha on the SpriteBunBoard child; StopBlinkFrame stops them and
 * restores the colors cached in Start and when the board is first found.
 */
using UnityEngine;

public class SpriteBunFrame : MonoBehaviour
{
	private Color baseColorFrame;
	private Color baseColorBoard;

	bool isBlinked = false;
	bool isBlinkOnce = true;
	private tk2dSprite myBoard = null;
	private tk2dSprite myFrame = null;

	void Start ()
	{
		if (null == myFrame) {
			myFrame = gameObject.GetComponent<tk2dSprite> ();
		}

		baseColorFrame = myFrame.color;
		isBlinked = false;
	}

	/// <summary>
	/// Searches for the board child each frame until found, then caches its starting color for
	/// StopBlinkFrame.
	/// </summary>
	void Update ()
	{
		if (null == myBoard) {
			Transform board = gameObject.transform.Find ("SpriteBunBoard"); 
			if (null != board) {
				myBoard = board.GetComponent<tk2dSprite> ();
				baseColorBoard = myBoard.color;
			}
		}
	}

	public bool IsBlink {
		get {
			return this.isBlinked;
		}
	}

	public void StopBlinkFrame (bool isForced = false)
	{
		// A blink started with isOnce false ends only on a forced stop.
		if (isBlinked == false)
			return;

		if (isBlinkOnce == false && isForced == false)
			return;

		if (null == myBoard) {
			myBoard = gameObject.transform.Find ("SpriteBunBoard").GetComponent<tk2dSprite> (); 
		}

		if (null == myFrame) {
			myFrame = gameObject.GetComponent<tk2dSprite> ();
		}

		// iTween.Stop halts every tween on this object, so both loops end together.
		iTween.Stop (this.gameObject);
		myFrame.color = baseColorFrame;
		myBoard.color = baseColorBoard;
		isBlinkOnce = true;
		isBlinked = false;
	}

	public void StartBlinkFrame (bool isOnce = true)
	{
		// A repeated once-call on a running blink is ignored, and while a blink started with
		// isOnce false runs, every start call is ignored.
		if (isBlinked == true && isOnce == true) {
			return;
		}

		if (false == isBlinkOnce) {
			return;
		}

		float alp = 0.25f;
		Color ca = new Color (0, 0, 1, alp);
		Color cb = new Color (1, 0, 0, alp);


		// The frame tint ping-pongs from blue to red at 0.25 alpha over 0.165 s, while the board's
		// alpha ping-pongs between 0.1 and 1.
		iTween.ValueTo (gameObject, iTween.Hash ("Time", 0.165f, 
		                                         "From", ca,
		                                         "To", cb,
		                                         "LoopType", iTween.LoopType.pingPong, "EaseType", iTween.EaseType.linear,
		                                         "onUpdate", "SetSpriteColor"
		                                         ));

		iTween.ValueTo (gameObject, iTween.Hash ("Time", 0.165f, 
		                                         "From", 0.1f,
		                                         "To", 1.0f,
		                                         "LoopType", iTween.LoopType.pingPong, "EaseType", iTween.EaseType.linear,
		                                         "onUpdate", "SetSpriteAlpha"
		                                         ));

		isBlinkOnce = isOnce;
		isBlinked = true;
	}

	// Called by ValueTo. Fades the board sprite's alpha value over time.
	void SetSpriteAlpha (float newAlpha)
	{
		// Also sets the board's RGB to white; StopBlinkFrame restores its cached color.
		myBoard.color = new Color (1, 1, 1, newAlpha);
	}

	void SetSpriteColor (Color newColor)
	{
		myFrame.color = newColor;
	}

}
