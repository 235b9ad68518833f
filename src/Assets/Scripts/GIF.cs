/*
 * Cycles a UI Image through frames. OnMsg turns playback on, or off with a reset to frame 0, and
 * Update adds up each frame's time, moving to the next sprite once interval has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Steps its Image through frames while active: its BeginAction starts it, "refresh" stops it on the first frame.
public class GIF : ActionBase
{
    public List<Sprite> frames;
    public float interval = 0.2f;
    public bool active;
    int index;
    float time;

    public override void OnMsg(string msg)
    {
        if (canDoAction(msg))
        {
            active = true;
        }
        else if (msg == "refresh")
        {
            active = false;
            index = 0;
            show();
        }
    }

    void Update()
    {
        if (!active || frames.Count == 0)
        {
            return;
        }
        time += Time.deltaTime;
        if (time >= interval)
        {
            // Any overshoot past interval is dropped, not carried over.
            time = 0;
            index = (index + 1) % frames.Count;
            show();
        }
    }

    void show()
    {
        if (frames.Count > 0)
        {
            GetComponent<Image>().sprite = frames[index];
        }
    }
}
