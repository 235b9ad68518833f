/*
 * Sets up every child tile of this object. Each tile gets a clone of the scene object
 * "groundInstance" placed at the tile's x and z and a letterScript. It also gets a hidden clone of
 * "letterBall" 0.6 units above it, and the letter count is then reset.
 */
using UnityEngine;

public class GenerateGround : MonoBehaviour {

    public GameObject col;
	public GameObject letterBall;

    // Use this for initialization
    void Start()
    {
        col = GameObject.Find("groundInstance");
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject newG = Instantiate(col, transform.GetChild(i));
            Vector3 pos = transform.GetChild(i).position;
            newG.transform.position = new Vector3(pos.x, newG.transform.position.y, pos.z);
            newG.transform.localScale = new Vector3(1, 1, 1);
            transform.GetChild(i).gameObject.AddComponent<letterScript>();


			letterBall = GameObject.Find("letterBall");
			// The clone is parented here and then moved under the tile below, so childCount is
			// back to its old value when the loop tests it again.
			newG = Instantiate(letterBall, transform);
			pos = transform.GetChild(i).position;
            newG.transform.position = new Vector3(pos.x, pos.y + 0.6f, pos.z);
            newG.transform.rotation = Quaternion.identity;
            newG.transform.parent = transform.GetChild(i);
            newG.SetActive(false);
        }
		letterManage.instance.total = 0
		;

	}

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            letterScript script = transform.GetChild(i).gameObject.GetComponent<letterScript>();

        }
    }
}
