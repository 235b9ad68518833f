using UnityEngine;
using System.Collections.Generic;

public class NavigatePoint : MonoBehaviour {
    public static List<NavigatePoint> NavigatePoints = new List<NavigatePoint>();
    // Use this for initialization
    void Start ()
    {
        // The static list outlives scenes, so one clear action is registered under "Navigate",
        // only once.
        if (!global.instance.clears.ContainsKey("Navigate"))
            global.instance.clears["Navigate"] = () => NavigatePoints.Clear();
        NavigatePoints.Add(this);
        GetComponent<Renderer>().enabled = false;
    }
	// Update is called once per frame
	void Update () {
	
	}
}
