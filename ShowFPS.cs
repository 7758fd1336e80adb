/*
 * Shows a running frames-per-second figure on the object's GUI text. Awake asks for 60 frames per
 * second, Start arms a countdown, and Update averages per-frame rates until the countdown runs
 * out.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class ShowFPS : MonoBehaviour
{
    public float updateFpsInterval;
    private float accum;
    private int frames;
    private float timeLeft;

    public ShowFPS()
    {
        updateFpsInterval = 0.5f;
    }

    public virtual void Awake()
    {
        Application.targetFrameRate = 60;
    }

    public virtual void Start()
    {
        timeLeft = updateFpsInterval;
    }

    public virtual void Update()
    {
        timeLeft -= Time.deltaTime;
        // Adds this frame's rate scaled by timeScale; deltaTime 0.02 at timeScale 1 adds 50.
        accum += Time.timeScale / Time.deltaTime;
        frames++;
        if (!(timeLeft > 0))
        {
            // Shows the mean of the per-frame rates, not frames divided by elapsed time.
            gameObject.guiText.text = RuntimeServices.op_Addition("FPS ", (accum / frames).ToString("f2"));
            timeLeft = updateFpsInterval;
            accum = 0f;
            frames = 0;
        }
    }

    public virtual void Main()
    { }
}
