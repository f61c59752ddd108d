/*
 * Measures frames per second. It averages the per-frame rate over updateInterval seconds, and
 * Update must be called once per frame.
 */
using UnityEngine;

public class FPSCounter
{
    float accum = 0;
    int frames = 0;
    float timeleft;
    public float updateInterval = 0.5f;

    public FPSCounter()
    {
        timeleft = updateInterval;
    }

    public void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds its instantaneous rate scaled by timeScale. At 60 fps, deltaTime is
        // about 0.0167, so about 30 frames add about 1800 in 0.5 s, and FPS becomes 1800/30 = 60.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
        if(timeleft <= 0.0)
        {
            FPS = accum/frames;
            timeleft = updateInterval;
            accum = 0;
            frames = 0;
        }
    }

    public float FPS { get; private set; }
}
