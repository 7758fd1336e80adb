/*
 * Runs the bar of bun icons and the floating hints drawn over the game board, reached through one
 * static instance. Score pop-ups come from a pool: AddScoreLabel maps a screen position into the
 * UI camera's space and tweens the label toward the score display. A coroutine then returns the
 * label to the pool and refreshes the score info. The start guide and combo tip convert board
 * positions from the game camera to screen space and then to UI world space. The combo tip chains
 * two scale tweens through iTween oncomplete callbacks. Icon children are found by the name
 * "BunIcon_" plus an index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BunLabelBarController : MonoBehaviour {

    public GameObject labelFontWithScore;
    public GameObject guidTipPrefab;
    public GameObject fingerPrefab;

    public GameObject comboTip;

    // 分数对象池
    protected GameObjectPool poolLabelScore;

    public int iconWidth        = 66;
    public float iconScale      = 0.24f;
    public float bottomPos      = 340;

    // 图标数量
    public int iconCount = 6;
    // 泡泡栏节点，包裹所有泡泡
    private Transform barFrame = null;

    private static BunLabelBarController instance = null;
    public static BunLabelBarController Instance
    {
        get 
        { 
            return instance; 
        }
    }

    private UIAnchor myAnchor;

    void Awake()
    {
        // The first Awake claims the instance; any later copy removes only its own component and
        // leaves its GameObject in place.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this;
        poolLabelScore = new GameObjectPool(labelFontWithScore, 32, null, true);
    }

	void Start () {
	
	}

	void Update () {
	
	}

    // 获取某个图标
    public int GetIconNumberByIndex(int idx) {
        // Reads the count through the icon's NumberCount property; idx 2, for example, looks up
        // the child "BunIcon_2".
        return GetIconLabelGameObjectWithIndex(idx).GetComponent<BunIconController>().NumberCount;
    }

    public GameObject GetIconLabelGameObjectWithIndex(int idx) {
        GameObject iconLabel = gameObject.transform.Find( "BunIcon_" + idx).gameObject;
        return iconLabel;
    }

    // 加分动画
    public void AddScoreLabel(Vector3 pos, int score, int comboCount, bool isDoubled) {
        // pos is used as a screen position; if the pool gives back no object, nothing is shown and
        // this call does not refresh the score info.
        GameObject objScore = poolLabelScore.Spawn(pos, Quaternion.identity);
        if ( null == objScore ) {
            return;
        }

        // The UIAnchor on the parent is cached on first use and shared with ShowStartGuid and
        // ShowComboTip for its uiCamera.
        if ( null == myAnchor ) {
            myAnchor = gameObject.transform.parent.GetComponent<UIAnchor>();
        }
        Vector3 p1 = myAnchor.uiCamera.ScreenToWorldPoint( new Vector3(pos.x, pos.y, 830));
        objScore.transform.parent = gameObject.transform.parent;
        // Only x is made relative to the grandparent's world x; y and z of the converted point are
        // used unchanged.
        objScore.transform.localPosition = new Vector3(p1.x - gameObject.transform.parent.parent.position.x, 
            p1.y, p1.z);
        objScore.transform.localRotation = new Quaternion(0, 0, 0, 0);
        objScore.gameObject.transform.localScale = new Vector3(38, 38, 1);
        UILabel lable = objScore.GetComponent<UILabel>();

        // A doubled score shows the base half plus "X2": a score of 40 gives "+20X2".
        if(isDoubled) {
            // Integer division drops an odd remainder, so a score of 41 also shows "+20X2".
            lable.text = "+" + (score/2).ToString() + "X2";
        } else {
            lable.text = "+" + score;
        }
       
        iTweenExtensions.Init(objScore);
        // Clears any tweens left on a reused pooled label before the new ones are queued.
        iTween.Stop(objScore.gameObject);
        // 首先抖动并放大
        iTweenExtensions.PunchScale(objScore, new Vector3(32, 32, 1), 0.6f, 0.0f);

        Vector3 p2 = UserDataController.Instance.LabelScoreNumber.transform.position;

        // The tweens form one timeline: punch from 0 to 0.6 s, move to the score display from 0.6
        // to 1.2 s, shrink from 1.2 s over 0.3 s. The coroutine returns the label to the pool at
        // 1.4 s.
        iTweenExtensions.MoveTo(objScore, p2, 0.6f, 0.6f, EaseType.easeInQuart);
        // 然后缩小消失
        iTweenExtensions.ScaleTo(objScore, new Vector3(0.1f, 0.1f, 1), 0.3f, 1.2f);
        // 然后隐藏加分数字
        StartCoroutine(HideOneLabel(objScore.gameObject, 1.4f));
    }

    public void ShowStartGuid( SpriteBun bun) {
        Debug.Log("in");

        int gridColumnCount = BunTableController.Instance.normalGridColumnCount;

        Vector3 bun1Pos         = bun.gameObject.transform.position;
        Vector3 bun2Pos         = bun.TargetBun.gameObject.transform.position;
        if ( null == myAnchor ) {
            myAnchor = gameObject.transform.parent.GetComponent<UIAnchor>();
        }
        Debug.Log("in1");
        // Board positions go from the game camera to screen coordinates, then through the UI
        // camera into the space where the tip and finger are placed.
        bun2Pos = GameLevelController.Instance.GameCamera.WorldToScreenPoint(bun2Pos);
        bun1Pos = GameLevelController.Instance.GameCamera.WorldToScreenPoint(bun1Pos);

        Debug.Log("in1.5");
        // 屏幕坐标
        Vector3 p1 = myAnchor.uiCamera.ScreenToWorldPoint( new Vector3(bun1Pos.x, bun1Pos.y, 830));
        Vector3 p2 = myAnchor.uiCamera.ScreenToWorldPoint( new Vector3(bun2Pos.x, bun2Pos.y, 830));

        Debug.Log("in2");
        Debug.Log("P1:" + p1.ToString() + ",P2:" + p2.ToString());
        // The field is replaced by the new clone, so a later call clones that clone instead of the
        // original prefab.
        guidTipPrefab = (GameObject)GameObject.Instantiate(guidTipPrefab, bun1Pos, Quaternion.identity);
        guidTipPrefab.transform.parent = gameObject.transform.parent;

        guidTipPrefab.GetComponent<UISprite>().pivot = UIWidget.Pivot.Bottom;
        // The pivot follows the bun's column. With 8 columns, x = 6 gives 8 - 6 = 2 < 3, so
        // BottomRight; x = 1 gives 7 > 6, so BottomLeft. The second test reduces to x < 2 and wins
        // when both tests hold.
        if(gridColumnCount - bun.Cell.x < 3) {
            guidTipPrefab.GetComponent<UISprite>().pivot = UIWidget.Pivot.BottomRight;
        }
        if(gridColumnCount - bun.Cell.x > gridColumnCount - 2) {
            guidTipPrefab.GetComponent<UISprite>().pivot = UIWidget.Pivot.BottomLeft;
        }

        guidTipPrefab.transform.localPosition = new Vector3(p1.x - gameObject.transform.parent.parent.position.x, 
            p1.y + 50, p1.z);
        guidTipPrefab.transform.localRotation = new Quaternion(0, 0, 0, 0);
        guidTipPrefab.gameObject.transform.localScale = new Vector3(236, 203, 1);
        guidTipPrefab.SetActive(true);

        fingerPrefab = (GameObject)GameObject.Instantiate(fingerPrefab, bun1Pos, Quaternion.identity);
        // The finger hangs from the grandparent, one level above the guide tip, offset 10 left of
        // and 10 above the bun's point.
        fingerPrefab.transform.parent = gameObject.transform.parent.parent;
        fingerPrefab.transform.localPosition = new Vector3(p1.x 
            - gameObject.transform.parent.parent.position.x - 10, p1.y + 10, p1.z);
        fingerPrefab.transform.localRotation = new Quaternion(0, 0, 0, 0);
        fingerPrefab.gameObject.transform.localScale = new Vector3(171, 256, 1);
        fingerPrefab.SetActive(true);

        // fingerTarget is a near-zero-scale copy of the finger placed at the target bun. It only
        // marks the world position that the finger ping-pongs toward.
        GameObject fingerTarget = (GameObject)GameObject.Instantiate(fingerPrefab, bun1Pos, Quaternion.identity);
        fingerTarget.transform.parent = gameObject.transform.parent.parent;
        fingerTarget.transform.localPosition = new Vector3(p2.x 
            - gameObject.transform.parent.parent.position.x - 10, p2.y + 10, p2.z);
        fingerTarget.transform.localRotation = new Quaternion(0, 0, 0, 0);
        fingerTarget.gameObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        fingerTarget.SetActive(true);

        // Moves the finger to the target's world position and back, one second per leg, repeating;
        // nothing in this class stops it.
        iTweenExtensions.MoveTo(fingerPrefab, fingerTarget.transform.position, 
            1.0f, 0.0f, EaseType.linear, LoopType.pingPong);
    }

    public void ShowComboTip( Vector3 bunTop, Vector3 bunBottom, string comboNum) {
        Debug.Log("ShowComboTip>>>>>>>>>>>>>>>>.");
        Vector3 bun1Pos         = bunTop;
        Vector3 bun2Pos         = bunBottom;

        if ( null == myAnchor ) {
            myAnchor = gameObject.transform.parent.GetComponent<UIAnchor>();
        }
        bun2Pos = GameLevelController.Instance.GameCamera.WorldToScreenPoint(bun2Pos);
        bun1Pos = GameLevelController.Instance.GameCamera.WorldToScreenPoint(bun1Pos);
        Vector3 p1 = myAnchor.uiCamera.ScreenToWorldPoint( new Vector3(bun1Pos.x, bun1Pos.y, 830));
        Vector3 p2 = myAnchor.uiCamera.ScreenToWorldPoint( new Vector3(bun2Pos.x, bun2Pos.y, 830));
        // The tip is placed at the midpoint of the two converted points, and its local z is then
        // set to 830 directly.
        Vector3 center = (p1 + p2) / 2.0f;
        Debug.Log("Combo P1:" + p1.ToString() + ",P2:" + p2.ToString() + ",Center:" + center.ToString());

        comboTip.transform.parent = gameObject.transform.parent.parent;

        comboTip.transform.localPosition = new Vector3( center.x - gameObject.transform.parent.parent.position.x, 
            center.y, 830);
        comboTip.transform.localRotation = new Quaternion(0, 0, 0, 0);
        comboTip.gameObject.transform.localScale = new Vector3(38, 38, 1);
        comboTip.GetComponent<UILabel>().text = comboNum;
        comboTip.SetActive(true);
        // Starting from the 38 scale set above, the tip first shrinks to (13, 15.5, 1) in 0.333 s.
        // oncompletetarget sends the callback to this controller's object, so
        // ShowComboLabelCompleted then grows it to (41.6, 49.6, 1) in 0.555 s and HideComboLabel
        // deactivates it.
        iTween.ScaleTo(comboTip.gameObject,
            iTween.Hash("scale", new Vector3(13.0f, 15.5f, 1), "time", 0.333f,
                "oncomplete", "ShowComboLabelCompleted", "oncompletetarget", this.gameObject));
    }
    void ShowComboLabelCompleted() {
      
        iTween.ScaleTo(comboTip.gameObject,
            iTween.Hash("scale", new Vector3(41.6f, 49.6f, 1), "time", 0.555f,
                "oncomplete", "HideComboLabel", "oncompletetarget", this.gameObject));
        
    }
    /// <summary>
    /// Ends the chain; comboTip is deactivated rather than destroyed, so the next ShowComboTip
    /// reuses it.
    /// </summary>
    void HideComboLabel() {
        comboTip.gameObject.SetActive(false);
    }
   
    /// <summary>
    /// Waits for the label's tweens, then returns it to the pool and refreshes the score info, so
    /// the shown total changes only as the label disappears.
    /// </summary>
    IEnumerator HideOneLabel(GameObject go, float delay) {
        yield return new WaitForSeconds(delay);
       
        poolLabelScore.Destroy(go);
		UserDataController.Instance.UpdateScoreInfo();
    }

    public void UpdateAllLableNumber() {
        for(int i = 0; i < iconCount; ++i) {
        }
    }

    /// <summary>
    /// Assigns through NumberCount so the icon's label and blink update too; a child without a
    /// BunIconController is skipped.
    /// </summary>
    public void SetLableNumber(int n, int idx) {
        GameObject iconLabel = gameObject.transform.Find( "BunIcon_" + idx).gameObject;
        if( null != iconLabel) {
            BunIconController icon = iconLabel.GetComponent<BunIconController>();
            if( null != icon ) {
                icon.NumberCount = n;
            }
        }
    }


}
