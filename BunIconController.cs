/*
 * Shows one bun icon built from child objects found by name: a face sprite, an expression sprite,
 * a number label, and a sliced panel that can blink. SetBunType picks the face sprite from the bun
 * type. Depending on imageType, it then either chooses an expression through SetExpressionType or
 * tints the face with a fixed colour. Setting NumberCount rewrites the label and starts or stops
 * the blink. The blink is an iTween value tween that calls SetSpriteColor by name on every update.
 * StartBlinkFrame saves the panel colour that StopBlinkFrame later restores, and isBlinked keeps
 * the two calls paired.
 */
using UnityEngine;

public class BunIconController : MonoBehaviour {

    /// <summary>
    /// Backing value for NumberCount; assigning this field directly skips the label update and the
    /// blink logic.
    /// </summary>
    public int          numberCount = 0;
    public int          bunType = 0;        // 泡泡类型，对应不同表情
    public int          imageType;
    private int         expressionType = 0; // 表情类型

    // 表情底图
    protected UISprite spriteFace = null;
    // 表情图
    protected UISprite spriteExpr = null;
    // 泡泡类别数量标签
    protected UILabel  labelNumber = null;

    // 对底图的渲染参数
    private Color baseColorFrame;
    /// <summary>
    /// Only StartBlinkFrame sets this and only StopBlinkFrame clears it, so a second tween is never
    /// started and a colour is never restored before one was saved.
    /// </summary>
    private bool isBlinked = false;

    void Awake() {

    }

    // Use this for initialization
    void Start () {
        isBlinked = false;    
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Setting the count drives the blink: going to 1 from anything else starts it, going to any
    /// other value stops it.
    /// </summary>
    public int NumberCount
    {
        set
        {
            // The label child is looked up once and cached; if it is not found, the count is still
            // stored but not shown.
            if(null == labelNumber)
            {
                GameObject obj = gameObject.transform.Find("LabelNumber").gameObject;
                if( null != obj)
                {
                    labelNumber = obj.GetComponent<UILabel>();
                }
            }
            // A repeated 1 falls through to the empty branch, so a running blink is left as it is
            // rather than restarted.
            if ( 1 != value ) {
                StopBlinkFrame();
            } else if ( 1 != numberCount && 1 == value ) {
                StartBlinkFrame();
            } else {

            }
            numberCount = value;
            if (null != labelNumber)
            {
                labelNumber.text = "" + numberCount;
            }
            
        }
        get
        {
            return numberCount;
        }
    }
    public bool IsBlink
    {
        get { return isBlinked; }
    }

    // 停止闪烁
    public void StopBlinkFrame()
    {
        if(false == isBlinked) {
            return;
        }
        // Stops every iTween on this object, which ends the ping-pong colour tween.
        iTween.Stop(gameObject);


        // Restores the colour captured when the blink began, replacing whatever mid-tween colour
        // SetSpriteColor last wrote.
        gameObject.transform.Find("SlicedSpritePanel").GetComponent<UISlicedSprite>().
                color = baseColorFrame;

        isBlinked = false;
    }

    // 开始闪烁
    public void StartBlinkFrame() { 
        if(true == isBlinked) {
            return;
        }
        // This is captured only when no blink is running, so the stored colour is the panel's own
        // colour and not a tween value.
        baseColorFrame = gameObject.transform.Find("SlicedSpritePanel").GetComponent<UISlicedSprite>().color;

        Color srcColor = new Color(1.0f, 0, 1.0f, 1.0f);
        Color dstColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        // Ping-pongs linearly between (1,0,1,1) and white at 0.165 seconds per leg. iTween passes
        // each interpolated colour to SetSpriteColor on this object by name, so that method name
        // must match exactly.
        iTween.ValueTo(gameObject, iTween.Hash("Time", 0.165f,
                    "From", srcColor, "To", dstColor, "LoopType", iTween.LoopType.pingPong,
                    "EaseType", iTween.EaseType.linear,
                    "onUpdate", "SetSpriteColor"));
        isBlinked = true;
    }
    
    // 设置图片的显示参数
    void SetSpriteColor( Color newColor ) {
        gameObject.transform.Find("SlicedSpritePanel").GetComponent<UISlicedSprite>().color = newColor;
      
    }

    // 设置泡泡类型
    public void SetBunType ( int t ) {
        // The face sprite is looked up on first use and cached.
        if ( null == spriteFace )  {
            spriteFace     = gameObject.transform.Find("SpriteFace").GetComponent<UISprite>();
        }

        bunType = t;
        // imageType 0 shows a bun whose sprite name ends in a letter offset, so bunType 2 gives
        // "bun-C". Any imageType other than 0 or 1 only stores bunType.
        if( 0 == imageType ) {
            // 泡泡
            spriteFace.spriteName = "bun-" + (char)('A' + bunType);
            // Each bun type maps to one expression index, and types 9 and above or negatives use
            // 5. For example, t = 2 sets 11, which SetExpressionType turns into "expression-L-0".
            switch(t) {
                case 0:
                    expressionType = 3;
                    break;
                case 1:
                    expressionType = 6;
                    break;
                case 2:
                    expressionType = 11;
                    break;
                case 3:
                    expressionType = 7;
                    break;
                case 4:          
                    expressionType = 4;
                    break;
                case 5:
                    expressionType = 9;
                    break;
                case 6:
                    expressionType = 12;
                    break;
                case 7:
                    expressionType = 10;
                    break;
                case 8:
                    expressionType = 1;
                    break;
                case 9:
                    expressionType = 5;
                    break;
                default:
                    expressionType = 5;
                    break;
            }
            SetExpressionType(expressionType);
        } else if(1 == imageType) {
            // 矮人
            spriteFace.spriteName = "shape" + t;
            switch(t) {
                // 橘色
                case 0:
                    spriteFace.color = new Color(1f, 0.65f, 0);
                    break;
                // 紫色
                case 1:
                    spriteFace.color = new Color(0.847f, 0, 1f);
                    break;
                // 墨蓝
                case 2:
                    spriteFace.color = new Color(0, 0.243f, 1f);
                    break;
                // 砖红
                case 3:
                    spriteFace.color = new Color(0.863f, 0, 0);
                    break;
                // 浅绿
                case 4:          
                    spriteFace.color = new Color(0.337f, 1f, 0);
                    break;
                 // 青色
                case 5:
                    spriteFace.color = new Color(0, 1f, 1f);
                    break;
                // 橘红
                case 6:
                    spriteFace.color = new Color(1f, 0.412f, 0.412f);
                    break;
                // 水红
                case 7:
                    spriteFace.color = new Color(1f, 0, 0.431f);
                    break;
                // 明黄
                case 8:
                    spriteFace.color = new Color(1f, 0.9921f, 0.3921f);
                    break;
                // 天蓝
                case 9:
                    spriteFace.color = new Color(0.784f, 1f, 1f);
                    break;
                // 草绿
                case 10:
                    spriteFace.color = new Color(0.0235f, 0.455f, 0);
                    break;
                // 橘黄
                case 11:
                    spriteFace.color = new Color(1f, 0.49f, 0);
                    break;
                // 默认青蓝
                case 12:
                    spriteFace.color = new Color(0.0784f, 0.0784f, 1f);
                    break;                    
                default:
                    spriteFace.color = new Color(0.0784f, 0.0784f, 1f);
                    break;                    
            }
        }
    }

    /// <summary>
    /// Builds the sprite name from a letter offset, so t = 3 gives "expression-D-0"; the sprite
    /// child is found once and cached.
    /// </summary>
    public void SetExpressionType(int t) {
        if ( null == spriteExpr)  {
            spriteExpr = gameObject.transform.Find("SpriteExp").GetComponent<UISprite>();
        }   
        spriteExpr.spriteName = "expression-" + (char)('A' + t) + "-0";
    }
}
