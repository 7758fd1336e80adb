using UnityEngine;

// USAGE: attach to the object of your choice
// Calculate fps across a specified period ('updateInterval'); default is 0.5 secs
public class FpsNGUI : MonoBehaviour {
	
	public float updateInterval = 0.5f;
	private float accum; // accumulates frames
	private int frames;
	private float timeLeft; // time left until fps update

    void Awake()
    {
        // Caps rendering at 60 frames per second, so the shown rate should not rise above about
        // 60.
        Application.targetFrameRate = 60;
    }

	// Use this for initialization
	void Start () {
        timeLeft = updateInterval;
	}
	
	// Update is called once per frame
	void Update () {
        timeLeft -= Time.deltaTime;
        // Adds the instantaneous rate, scaled by timeScale, so the label averages per-frame rates:
        // frames at 50 and 100 fps show 75.00.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeLeft <= 0.0)
        {
            // display two fractional digits (f2 format)
            gameObject.GetComponent<UILabel>().text = "" + (accum / frames).ToString("f2");
            // The interval restarts at the full length, so any overshoot below zero is dropped
            // rather than carried over.
            timeLeft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
	}
}
