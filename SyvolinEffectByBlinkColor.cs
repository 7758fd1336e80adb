/*
 * Cycles the "color" property of a named component on the same game object through the hue wheel,
 * one step per frame, using reflection. The static helpers add this component only if none is
 * present and start it. They also stop it, put back the saved color, and destroy it at once.
 * StartEffect must run before Update does anything, and StopEffect restores the color captured at
 * start.
 */
using UnityEngine;
using System.Reflection;

public class SyvolinEffectByBlinkColor : MonoBehaviour 
{
    /// <summary>
    /// The component looked up by type name, together with the reflected PropertyInfo of its
    /// "color" property.
    /// </summary>
    private Component objColorOwner;
    private PropertyInfo objOwnerColor;
    private bool isBlinkedColor;
    private int stepBlink = 0;
    private float blue, green;
    /// <summary>
    /// The cycle starts from pure red (1, 0, 0).
    /// </summary>
    private float red = 1.0f;
    private float mColorAlpha = 1.0f;
    /// <summary>
    /// Default only; both StartEffect overloads overwrite it with the caller's step.
    /// </summary>
    private float stepColor = 0.45f;
    private Color backBaseColor;

    public static void SyvolinEffectAttachAndBlinkColorToObject(GameObject gobj, float colorStep, string colorClassName)
    {
        if (null == gobj) return;
        // An existing effect is left running as it is, so a second call with a different step has
        // no effect.
        if (null != gobj.GetComponent("SyvolinEffectByBlinkColor")) return; //Already added, maybe still working on it...

        // Added by type name, then fetched again by type to call StartEffect.
        gobj.AddComponent("SyvolinEffectByBlinkColor");
        SyvolinEffectByBlinkColor syvolinObjBlinkerObj = gobj.GetComponent<SyvolinEffectByBlinkColor>();
        syvolinObjBlinkerObj.StartEffect(colorStep, colorClassName);

    }

    public static void SyvolinEffectAttachAndBlinkColorToObject(GameObject gobj, float colorStep, float colorAlpha, string colorClassName)
    {
        if (null == gobj) return;
        if (null != gobj.GetComponent("SyvolinEffectByBlinkColor")) return; //Already added, maybe still working on it...

        gobj.AddComponent("SyvolinEffectByBlinkColor");
        SyvolinEffectByBlinkColor syvolinObjBlinkerObj = gobj.GetComponent<SyvolinEffectByBlinkColor>();
        syvolinObjBlinkerObj.StartEffect(colorStep, colorAlpha, colorClassName);

    }

    public static void SyvolinEffectStopAndRemoveFromObject(GameObject gobj, bool needToRestoreOldColor = true)
    {
        if (null == gobj) return;
        SyvolinEffectByBlinkColor syvolinObjBlinkerObj = gobj.GetComponent<SyvolinEffectByBlinkColor>();
        if (null != syvolinObjBlinkerObj)
        {
            syvolinObjBlinkerObj.StopEffect(needToRestoreOldColor);
            // DestroyImmediate removes the component at once, so an attach in the same frame finds
            // none and can start fresh.
            DestroyImmediate(syvolinObjBlinkerObj);
        }
    }

    public static bool SyvolinEffectIsColorBlinkedWithObject(GameObject gobj)
    {
        if (null == gobj) return false;
        SyvolinEffectByBlinkColor syvolinObjBlinkerObj = gobj.GetComponent<SyvolinEffectByBlinkColor>();
        if (null != syvolinObjBlinkerObj)
        {
            return syvolinObjBlinkerObj.IsColorBlinked;
        }
        return false;
    }


	// Use this for initialization
	void Start () 
    {
	}

	// Update is called once per frame
	void Update () 
    {
        if (isBlinkedColor && null != objOwnerColor && null != objColorOwner)
        {
            // Six phases go red, magenta, blue, cyan, green, yellow and back to red. With step
            // 0.25, blue goes 0.25, 0.5, 0.75, 1.0, then 1.25 is clamped to 1 and the phase moves
            // on. That is 5 frames a phase and 30 a cycle, so speed depends on frame rate.
            switch (this.stepBlink)
            {
                case 0:
                    this.blue += this.stepColor;
                    if (this.blue > 1.0f)
                    {
                        this.blue = 1.0f;
                        this.stepBlink = 1;
                    }
                    break;
                case 1:
                    this.red -= this.stepColor;
                    if (this.red < 0.0f)
                    {
                        this.red = 0.0f;
                        this.stepBlink = 2;
                    }
                    break;
                case 2:
                    this.green += this.stepColor;
                    if (this.green > 1.0f)
                    {
                        this.green = 1.0f;
                        this.stepBlink = 3;
                    }
                    break;
                case 3:
                    this.blue -= this.stepColor;
                    if (this.blue < 0.0f)
                    {
                        this.blue = 0.0f;
                        this.stepBlink = 4;
                    }
                    break;
                case 4:
                    this.red += this.stepColor;
                    if (this.red > 1.0f)
                    {
                        this.red = 1.0f;
                        this.stepBlink = 5;
                    }
                    break;
                case 5:
                    this.green -= this.stepColor;
                    if (this.green < 0.0f)
                    {
                        this.green = 0.0f;
                        this.stepBlink = 0;
                    }
                    break;
                default:
                    break;
            }

            // A new Color is set each frame, and alpha stays fixed at mColorAlpha.
            objOwnerColor.SetValue(objColorOwner, new Color(this.red, this.green, this.blue, this.mColorAlpha), null);

        }

	}

    public bool IsColorBlinked { get { return this.isBlinkedColor; } }

    public void StartEffect(float step, string colorClassName)
    {
        if (isBlinkedColor) return;

        // If no component of that name exists, objColorOwner is null and the next line throws; the
        // property must be a Color named "color" for the cast to succeed.
        objColorOwner = gameObject.GetComponent(colorClassName);
        objOwnerColor = objColorOwner.GetType().GetProperty("color");
        // Saved so StopEffect can put the original color back.
        backBaseColor = (Color)objOwnerColor.GetValue(objColorOwner, null);

        stepColor = step;
        this.isBlinkedColor = true;
    }

    public void StartEffect(float step, float alpha, string colorClassName)
    {
        if (isBlinkedColor) return;

        this.mColorAlpha = alpha;
        objColorOwner = gameObject.GetComponent(colorClassName);
        objOwnerColor = objColorOwner.GetType().GetProperty("color");
        backBaseColor = (Color)objOwnerColor.GetValue(objColorOwner, null);

        stepColor = step;
        this.isBlinkedColor = true;
    }

    public void StopEffect(bool needToRestoreOldColor)
    {
        // Channels and phase are not reset, so restarting the same instance carries on from where
        // the cycle stopped.
        if (!this.isBlinkedColor) return;

        this.isBlinkedColor = false;
        if (needToRestoreOldColor && null != objOwnerColor)
        {
            objOwnerColor.SetValue(objColorOwner, backBaseColor, null);
        }

    }

}
