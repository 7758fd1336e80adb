/*
 * Drives one piece's look and sound on the board: an integer type picks the body sprite and a
 * still expression frame, a blink cycle swaps the face between open, closed and enlarged sprites,
 * and a rand mode either re-rolls the type on a timer or locks a combo sprite. Clicks go to the
 * shared table controller, and highlight state is read from the SpriteBunFrame on the cell's
 * Frame. StartBlinkFrame, StopBlinkFrame and DestroyBun share isEyeBig with the idle blink logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A game piece on a GridCell. While normal and not cycling types it blinks at random; in Randing
/// mode it re-rolls its type about ten times a second.
/// </summary>
public class SpriteBun : MonoBehaviour
{

	public AudioClip	audioClipPlaced;
	public AudioClip	audioClipNewBorn;
	public AudioClip	audioClipRandType;
	public int bunType;
	public int imageType;

	private GridCell myCell = null;
	private bool isMoving = false;

	private SpriteBun targetBun;
	public tk2dSprite	bunSprite;

	//AnimatedSpriteExpression
	private tk2dAnimatedSprite bunExpression;

	public int expressionType = 3;

	private float AlphaValue = 1.0f;
	private float time = 0;
	private bool state = false;

	private BunEffect bunEffect = BunEffect.Normal;
	private bool isNormalBun = true;
	private bool isRandType = false;
	public int TestState { get; set; }

	public SpriteBun TargetBun {
		get {
			return targetBun;
		}
		set {
			targetBun = value;
		}
	}

	public BunEffect Effect {
		get {
			return bunEffect;
		}
		set {
			bunEffect = value;
		}
	}

	public bool IsMoving {
		get {
			return isMoving;
		}
		set {
			isMoving = value;
		}
	}

	/// <summary>
	/// Formats the cell coordinates as "x,y", e.g. "2,5"; Cell must be set first.
	/// </summary>
	public string BunName {
		get {
			return myCell.x.ToString () + "," + myCell.y.ToString ();
		}
	}

	// 出生音效
	public void PlayEffectByNewBron ()
	{
		audio.PlayOneShot (audioClipNewBorn, 0.095f);
	}

	// 放置音效
	public void PlayEffectByPlaced ()
	{
	
	}

	private void PlayEffectByRandType ()
	{
		if (this.gameObject.activeSelf) {
			audio.PlayOneShot (audioClipRandType, 0.125f);
		}
	}

	public GridCell Cell {
		get {
			return myCell;
		}
		set {
			myCell = value;
		}
	}

	public tk2dSprite BunSprite {
		get {
			return bunSprite;
		}
		set {
			bunSprite = value;
		}
	}

	public tk2dAnimatedSprite BunExpression {
		get {
			return bunExpression;
		}
		set {
			bunExpression = value;
		}
	}

	public RandType MyRandType { get; set; }

	public bool IsEyeBlink { get; set; }

	public bool IsNormalBun {
		get {
			return isNormalBun;
		}
		set {
			isNormalBun = value;
		}
	}

	void Awake ()
	{
	
	}

	void Start ()
	{
		TestState = 0;
		TargetBun = null;
		IsMoving = false;

		//設定box
		if (null == collider) {
			// OnMouseDown needs a collider; the added box is widened by 2.5%, made square in x and
			// y, and given a z extent of 20.
			BoxCollider newBC = gameObject.AddComponent<BoxCollider> ();
			Vector3 newSize = newBC.extents;
			newSize.x *= 1.025f;
			newSize.y = newSize.x;
			newSize.z = 20.0f;
			newBC.extents = newSize;
		}
	
	}

	void Update ()
	{
		// Idle blinking only runs on a normal piece that is in no rand mode, so cycling or combo
		// sprites keep their face.
		if (IsNormalBun == true && IsRandType == false) {
			RandomBlink ();
			UpdateEyeBlink ();
		}
	}


	private float durTime = 0.2f;
	private float dur;
	private bool isEyeBig = false;
	private bool isWaitNext = false;

	string closeEnd = "_close";
	string clickEnd = "_click";
	string selEnd = "_sel";
	private bool isDestroy = false;

	/// <summary>
	/// Sprite name of the current open-eyed face; the closed, click and selected faces are this
	/// name plus a suffix. Set by SetBunTypeTo(int) and by the combo modes of SetRandType.
	/// </summary>
	private string spirteBaseName = string.Empty;

	void UpdateEyeBlink ()
	{
		// Blinks only while the face shows the plain or closed sprite, so an enlarged click face
		// is never replaced.
		if (IsEyeBlink == true &&
		
			(BunSprite.GetCurrentSpriteDef ().name.Equals (spirteBaseName) ||
		
			BunSprite.GetCurrentSpriteDef ().name.Equals (spirteBaseName + closeEnd))
		
		) {
			// A dur of 0 marks the start of a blink: the eyes close for durTime (0.2 s), then
			// reopen, and IsEyeBlink is cleared.
			if (dur == 0.0f) {
				dur = durTime;
				ChangeBunFace (spirteBaseName + closeEnd);
			}
		
			dur -= Time.deltaTime;
		
			if (dur < 0.0f) {
				IsEyeBlink = false;
				dur = 0.0f;
				ChangeBunFace (spirteBaseName);
			}


		}
	}

	void RandomBlink ()
	{
		// Each pass with no wait pending and eyes not enlarged either blinks or starts one random
		// wait; Random.value times 10, halved and truncated, is 0 only below 0.2, e.g. 0.15 gives
		// 0.75 and blinks, while 0.3 gives 1.5 and waits.
		if (isWaitNext == false && isEyeBig == false) {
			if ((int)((UnityEngine.Random.value * 10) / 2) == 0) {
				IsEyeBlink = true;
			} else {
				isWaitNext = true;
				StartCoroutine ("waitForNextBlink");
			}
		}
	}

	/// <summary>
	/// Waits 0 to 10 seconds, then lets RandomBlink roll again.
	/// </summary>
	public IEnumerator waitForNextBlink ()
	{
		yield return new WaitForSeconds (UnityEngine.Random.value * 10);
		
		isWaitNext = false;
	}

	public void OnMouseDown ()
	{
		BunTableController.Instance.OnBunHit (this);
	}

	/// <summary>
	/// False when the piece has no cell or the cell has no frame.
	/// </summary>
	public bool IsBlink ()
	{
		if (myCell != null && null != myCell.Frame) {
			SpriteBunFrame myFrame = myCell.Frame.GetComponent<SpriteBunFrame> ();
			return myFrame.IsBlink;
		}
	
		return false;
	}

	/// <summary>
	/// isEyeBig holds off random blinking until StopBlinkFrame clears it.
	/// </summary>
	public void StartBlinkFrame ()
	{
		isEyeBig = true;
		ChangeBunFace (spirteBaseName + clickEnd);
	}

	public void StopBlinkFrame ()
	{
		isEyeBig = false;
		ChangeBunFace (spirteBaseName);
	}

	/// <summary>
	/// With imageType 0 the sprite name is a letter counted from 'A', e.g. type 2 gives "bun-C",
	/// and the type also picks an expression index; imageType 1 uses "shape" plus the type; any
	/// other imageType only stores bunType.
	/// </summary>
	public void SetBunTypeTo (int t)
	{
		bunType = t;

		if (imageType == 0) {
			SetBunTypeTo ("bun-" + ((char)('A' + bunType)));
			spirteBaseName = "bun-" + ((char)('A' + bunType));

			switch (t) {

			case 0: 
				SetExpressionTo (3);
				break;

			case 1: 
				SetExpressionTo (6);
				break;

			case 2: 
				SetExpressionTo (11);
				break;

			case 3: 
				SetExpressionTo (7);
				break;

			case 4: 
				SetExpressionTo (4);
				break;

			case 5: 
				SetExpressionTo (9);
				break;

			case 6: 
				SetExpressionTo (12);
				break;

			case 7: 
				SetExpressionTo (10);
				break;

			case 8: 
				SetExpressionTo (1);
				break;

			default: 
				SetExpressionTo (5);
				break;

			}	
	
		} else if (imageType == 1) {
			SetBunTypeTo ("shape" + t);
			spirteBaseName = "shape" + t;

			switch (t) {

			case 0:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			case 1:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			case 2:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			case 3:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			case 4:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			case 5:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			case 6:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			case 7:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			default:
				BunSprite.color = new Color (255.0f, 255.0f, 255.0f, 255.0f);
				break;

			}

		} else {
		}

	}


	/// <summary>
	/// Randing state: the last rolled type and the exclusive upper bound passed to Random.Range.
	/// </summary>
	private int currentRandType = 0;
	private int maxRandType = 0;

	void UpdateBunType ()
	{
		// Rolls again until the value differs from the current type, so each tick changes the
		// sprite; e.g. with maxRandType 4 and current 2, r is drawn from 0 to 3 until it is not 2.
		int r = 0;
		do {
			r = UnityEngine.Random.Range (0, maxRandType);
		} while(r == currentRandType);

		currentRandType = r;


		// The cycling sound plays only while the game is in the playing state.
		if (LoadingController.gameStatus == PlayStatus.playing) {
			PlayEffectByRandType ();
		}
		SetBunTypeTo (currentRandType);

	}

	public void ShakeMe (float timeLen)
	{
		iTween.ShakeRotation (this.gameObject, new Vector3 (0, 60, 0), timeLen);
	}

	public void SetRandType (RandType randType, int maxType = -1)
	{
		this.MyRandType = randType;

		// RandStop cancels cycling only when maxType is left negative.
		if (randType == RandType.RandStop && maxType < 0) {
			isRandType = false;
			CancelInvoke ("UpdateBunType");
			return;
		}

		if (RandType.Randing == randType) {
			isRandType = true;
			// Reset to 0 so the first roll picks a type other than 0; the tick starts at once and
			// repeats every 0.099 s.
			currentRandType = 0;
			maxRandType = maxType;
			InvokeRepeating ("UpdateBunType", 0.0f, 0.099f);

		} else if (RandType.RandCombo8 == randType) {

			// Combo modes fix the body to a combo sprite and set isRandType so idle blinking stays
			// off.
			isRandType = true;
			spirteBaseName = "doudou_3fire";
			SetBunTypeTo (spirteBaseName);

		} else if (RandType.RandCombo12 == randType) {

			isRandType = true;
			spirteBaseName = "doudou_6fire";
			SetBunTypeTo (spirteBaseName);
		
		}
	}

	public bool IsRandType {
		get {
			return isRandType;
		}
	}

	/// <summary>
	/// Fetches the sprite component lazily, then switches to the named sprite within the same
	/// collection.
	/// </summary>
	public void SetBunTypeTo (string newBunName)
	{
		if (null == BunSprite) {
			BunSprite = this.gameObject.GetComponent<tk2dSprite> ();
		}

		if (null != BunSprite) {
			BunSprite.SwitchCollectionAndSprite (BunSprite.collection, BunSprite.GetSpriteIdByName (newBunName));
		}

	}

	//AnimatedSpriteExpression
	public void SetExpressionTo (int t)
	{
		// Example: t = 3 gives the clip name "BunExpressionD".
		expressionType = t;
		SetExpressionTo ("BunExpression" + ((char)('A' + expressionType)));
	}

	public void SetExpressionTo (string newExpressionName)
	{
		Debug.Log ("SetExpressionTo_Name:" + newExpressionName);
		
		if (null == BunExpression) {
			Transform myExpress = this.gameObject.transform.Find ("AnimatedSpriteExpression");
			if (null != myExpress) {
				BunExpression = myExpress.GetComponent<tk2dAnimatedSprite> ();
			}
		}
		
		// Shows the first frame of the named clip as a still sprite rather than playing the clip;
		// the child named AnimatedSpriteExpression is looked up once and cached.
		if (null != BunExpression) {
			BunExpression.clipId = BunExpression.GetClipIdByName (newExpressionName);
			int newID = BunExpression.anim.clips [BunExpression.clipId].frames [0].spriteId;
			BunExpression.SwitchCollectionAndSprite (BunExpression.collection, newID);
		} else {

		}
		
	}

	public void ChangeBunFace (string baseShapeName)
	{
		if (null != BunSprite) {
			BunSprite.SwitchCollectionAndSprite (BunSprite.collection, BunSprite.GetSpriteIdByName (baseShapeName));
		}
	}

	/// <summary>
	/// Resets effect and blink state so the piece can be reused; StopBlinkFrame then restores the
	/// plain face.
	/// </summary>
	public void DestroyBun ()
	{
		Effect = BunEffect.Normal;
		dur = 0.0f;
		isEyeBig = false;
		isWaitNext = false;
		StopBlinkFrame ();
	}

}
