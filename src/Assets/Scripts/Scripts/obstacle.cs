using UnityEngine;
using System.Collections.Generic;

public class obstacle : MonoBehaviour {
    public static List<GameObject> obstacles = new List<GameObject>();
	// Use this for initialization
	void Start () {
        obstacles.Add(this.gameObject);
        // Visibility is read from displayobstacle once at Start, not updated later.
        GetComponent<Renderer>().enabled = global.instance.displayobstacle;

    }
    // Update is called once per frame
    void Update () {
	
	}
}
