/*
 * Starts and stops a SyvolinEffectByBlinkColor on its own game object, and tracks in isBlinked
 * whether it started one. The effect starts in Start when blinkWithLoad is set, or whenever
 * StartBlinkMe is called.
 */
using UnityEngine;
using System;

public class EffectByBinkMyColor : MonoBehaviour {

    public bool blinkWithLoad;
    public float colorStepValue = 0.25f;
    public float colorAlpha = 1.0f;
    public string gameObjectClassName = string.Empty;

    private bool isBlinked;


	// Use this for initialization
	void Start () {
        if(blinkWithLoad) this.StartBlinkMe();
	}
	
	// Update is called once per frame
	void Update () {
	}

    public bool IsBlinked { get { return this.isBlinked; } }

    public void StartBlinkMe()
    {
        if (this.isBlinked) return;
        // With no class name set, nothing starts and isBlinked stays false, so a later StopBlinkMe
        // also returns at once.
        if (String.Empty != this.gameObjectClassName)
        {
            SyvolinEffectByBlinkColor.SyvolinEffectAttachAndBlinkColorToObject(this.gameObject, this.colorStepValue, this.colorAlpha, this.gameObjectClassName);
            this.isBlinked = true;
        }
    }

    public void StopBlinkMe()
    {
        if (!this.isBlinked) return;
        SyvolinEffectByBlinkColor.SyvolinEffectStopAndRemoveFromObject(this.gameObject);
        this.isBlinked = false;
    }

}
