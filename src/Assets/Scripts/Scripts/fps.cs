using UnityEngine;
using UnityEngine.UI;

public class fps : MonoBehaviour
{
    int i;
    float t;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        i++;
        t += Time.deltaTime;
        // Averages over 10 frames: 10 frames in 0.2 s shows 50.
        if (i == 10)
        {
            GetComponent<Text>().text = (10 / t).ToString();
            i = 0;
            t = 0;
        }
    }
}
