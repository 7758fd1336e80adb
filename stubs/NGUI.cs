// Stand-in for NGUI (the UI library). Nothing is drawn: widgets hold their values. Buttons react to
// the OnClick message: UIButtonMessage sends its message, UIButtonPlayAnimation shows or hides its
// panel (the placeholder clip lasts 0.5 s) and then calls back, UICheckbox flips.
using System.Collections;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    public Color mColor = Color.white;
    public Pivot mPivot = Pivot.Center;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UISlicedSprite : UISprite
{
}

public class UISlider : MonoBehaviour
{
    public float sliderValue = 1.0f;
}

public class UIInput : MonoBehaviour
{
    public string text = string.Empty;
}

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;
}

/// <summary>A click flips isChecked and sends functionName with the new value to eventReceiver.</summary>
public class UICheckbox : MonoBehaviour
{
    public bool isChecked;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    void OnClick()
    {
        isChecked = !isChecked;
        if (null != eventReceiver)
        {
            eventReceiver.SendMessage(functionName, isChecked, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;

    /// <summary>Gives the button's widget its default colour.</summary>
    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        UIWidget widget = GetComponentInChildren<UIWidget>();
        if (null != widget)
        {
            widget.color = defaultColor;
        }
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        (null != target ? target : gameObject).SendMessage(functionName);
    }
}

/// <summary>Forward shows the target panel at once; reverse hides it when the clip ends. Then callWhenFinished goes to eventReceiver.</summary>
public class UIButtonPlayAnimation : MonoBehaviour
{
    public const float ClipLength = 0.5f;

    public GameObject target;
    public bool forward = true;
    public GameObject eventReceiver;
    public string callWhenFinished;

    void OnClick()
    {
        if (forward && null != target)
        {
            target.SetActive(true);
        }
        StartCoroutine(FinishClip());
    }

    IEnumerator FinishClip()
    {
        yield return new WaitForSeconds(ClipLength);
        if (!forward && null != target)
        {
            target.SetActive(false);
        }
        if (null != eventReceiver && !string.IsNullOrEmpty(callWhenFinished))
        {
            eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public static class NGUITools
{
    /// <summary>Sound is not played.</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        return null;
    }
}
