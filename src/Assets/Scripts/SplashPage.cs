/*
 * Persistent splash object that survives scene loads. It schedules a repeated report every 300
 * units and, when Escape is pressed, shows its first child.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashPage : MonoBehaviourEx {
    public static SplashPage instance = null;
    void Start()
    {
        instance = this;
        repeat(300, () =>
        {
            DataReport.Instance("anotherFiveMinutes").Send(this);
        });

        DontDestroyOnLoad(gameObject);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }

    }

}
