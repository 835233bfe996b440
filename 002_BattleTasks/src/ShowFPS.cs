using System.Text;
using StringLeakTest;
using UnityEngine;


// Draws frame statistics with OnGUI.
//
// It calculates the averages over each updatePeriod,
// so the display does not keep changing wildly.

public class ShowFPS : MonoBehaviour {
    public float updatePeriod = 0.5f;

    // frames below targetFPS are counted as dropped
    public float targetFPS = 30;

    // Use this for initialization
    void Start() {
        timeleft = Time.time;             // Set the initial time.
        sec = Time.time;
    }

    void OnGUI() {
        GUILayout.Label(sb.ToString());
    }

    void Update() {
        // Measure averages over the interval
        if (Time.time - timeleft > updatePeriod) {
            // Turns the interval's summed frame time into a mean; e.g. 0.52 s over 30 frames gives
            // 0.0173 s, or 17.3 ms.
            accum /= frames;
            frameTimeMs = accum * 1000f;
            avgFPS = frames / (Time.time - timeleft);
            // Shortest frame gives the highest rate: a best delta of 0.01 s reads as 100 fps.
            maxFPS = 1.0f / bestDeltaTime;
            minFPS = 1.0f / worstDeltaTime;

            timeleft = Time.time;
            frames = 0;
            accum = 0.0f;
            // Reset to one second so the first frame of the next interval replaces it.
            bestDeltaTime = 1;
            worstDeltaTime = 0;            // reset
        }

        if (Time.time - sec > 1) // every second
        {
            // Divides by the real elapsed time, which is just over one second, so e.g. 12 drops in
            // 1.02 s gives about 11.8 per second.
            dropRate = dropFrames / (Time.time - sec);
            sec = Time.time;
            dropFrames = 0;
        }

        // Sum frame time values
        accum += Time.deltaTime;

        // Cache the frame rate
        float frameRate = 1.0f / Time.deltaTime;

        // A 40 ms frame is 25 fps, below a target of 30, so it counts as dropped.
        if (frameRate < targetFPS) {
            ++dropFrames;
        }

        if (Time.deltaTime > worstDeltaTime)    // deltaTime是一帧经过的时间
        {
            worstDeltaTime = Time.deltaTime;
        }

        if (Time.deltaTime < bestDeltaTime) {
            bestDeltaTime = Time.deltaTime;
        }

        ++frames;

        // Reuses one builder, cleared in place, for every frame's text.
        sb.Length = 0;
        sb.ConcatFormat("{0} ms, {1} fps\n", frameTimeMs, avgFPS);
        sb.ConcatFormat("min={0}, max={1}, drop={2}", minFPS, maxFPS, dropRate);
    }

    /// <summary>
    /// These are static, so all ShowFPS instances feed and reset the same interval state.
    /// </summary>
    static float timeleft;   // Start of the current interval
    static float sec;        // Start of the current second
    static int frames;       // Frames drawn over the interval
    static int dropFrames;   //掉帧，一般是小于30FPS的
    static float frameTimeMs;  // average frame time of the last interval
    static float avgFPS;     // average fps of the last interval
    static float accum;      // frame time accumulated over the interval
    static float worstDeltaTime;  // longest frame of the interval
    static float bestDeltaTime = 1;  // shortest frame of the interval
    float maxFPS;
    float minFPS;
    float dropRate;          // dropped frames per second
    StringBuilder sb = new StringBuilder();
}
