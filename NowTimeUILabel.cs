using UnityEngine;
using System;

public class NowTimeUILabel : MonoBehaviour {

    private const float UPDATE_TIME = 0.25f;
    private UILabel myLabel;

	// Use this for initialization
	void Start () {
        this.myLabel = this.gameObject.GetComponent<UILabel>();
        // Refreshes every 0.25 s so the seconds field never lags by more than a quarter second.
        this.InvokeRepeating("UpdateNowTime", 0.0f, UPDATE_TIME);
	}

    private void UpdateNowTime()
    {
        // "hh" is a 12-hour clock with no AM/PM marker, so 13:05 shows as 01:05.
        this.myLabel.text = DateTime.Now.ToString("hh:mm:ss");
    }
	
	// Update is called once per frame
	void Update () {
	}
}
