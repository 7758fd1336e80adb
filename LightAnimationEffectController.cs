/*
 * Cycles the attached Light's colour around the hue wheel by a fixed step each frame: red,
 * magenta, blue, cyan, green, yellow and back to red. Start turns cycling on. Update moves through
 * the six phases held in stepBlink and writes the colour. StartBlink and StopBlink switch the
 * cycle on or off.
 */
using UnityEngine;

    public class LightAnimationEffectController : MonoBehaviour
    {
        private bool isBlinked;
        private int stepBlink;
        private float red = 1.0f;
        private float blue = 0.0f;
        private float green = 0.0f;
        /// <summary>
        /// Amount one channel moves per frame. With 0.45, blue goes 0.45, then 0.9, then 1.35
        /// clamped to 1, so each phase lasts three frames. A zero value leaves the colour fixed in
        /// its current phase.
        /// </summary>
        public float stepColor = 0.45f;
        private Light myLight = null;

        // Use this for in itialization
        private void Start()
        {
            // The flag is cleared first so the StartBlink call below is not stopped by its own
            // guard.
            isBlinked = false;
            stepBlink = 0;
            StartBlink();
            // Fetched after StartBlink; Update checks for null, so without a Light only the
            // channel arithmetic runs.
            myLight = this.gameObject.GetComponent<Light>();
        }

        // Update is called once per frame
        private void Update()
        {
            if (isBlinked)
            {
                switch (stepBlink)
                {
                    // Each phase moves one channel until it passes its bound, clamps it, then
                    // hands over to the next phase; phase 5 returns to 0. A value that lands
                    // exactly on the bound does not switch yet; the next frame overshoots and
                    // clamps.
                    case 0:
                        blue += stepColor;
                        if (blue > 1.0f)
                        {
                            blue = 1.0f;
                            stepBlink = 1;
                        }
                        break;

                    case 1:
                        red -= stepColor;
                        if (red < 0.0f)
                        {
                            red = 0.0f;
                            stepBlink = 2;
                        }
                        break;

                    case 2:
                        green += stepColor;
                        if (green > 1.0f)
                        {
                            green = 1.0f;
                            stepBlink = 3;
                        }
                        break;

                    case 3:
                        blue -= stepColor;
                        if (blue < 0.0f)
                        {
                            blue = 0.0f;
                            stepBlink = 4;
                        }
                        break;

                    case 4:
                        red += stepColor;
                        if (red > 1.0f)
                        {
                            red = 1.0f;
                            stepBlink = 5;
                        }
                        break;

                    case 5:
                        green -= stepColor;
                        if (green < 0.0f)
                        {
                            green = 0.0f;
                            stepBlink = 0;
                        }
                        break;
                }
                
                if (null != myLight)
                {
                    myLight.color = new Color(red, green, blue);
                }
            }
        }

        /// <summary>
        /// Ignored while already cycling; otherwise restarts from pure red at phase 0.
        /// </summary>
        public void StartBlink()
        {
            if (isBlinked)
            {
                return;
            }

            red = 1.0f;
            blue = 0.0f;
            green = 0.0f;
            stepBlink = 0;
            isBlinked = true;
        }

        /// <summary>
        /// Only clears the flag, so the Light keeps the last colour Update wrote.
        /// </summary>
        public void StopBlink()
        {
            if (!isBlinked)
            {
                return;
            }

            isBlinked = false;
        }
}
