using System.Collections.Generic;
using UnityEngine;

public class letterManage : MonoBehaviour {
    public static letterManage instance;
    public int total;
    public List<letterScript> letters;

	/// <summary>
	/// Set in Awake, before any letterScript.Start adds itself to letters.
	/// </summary>
	private void Awake()
	{
        instance = this;
    }
	
	// Update is called once per frame
	void Update () {
	}
}
