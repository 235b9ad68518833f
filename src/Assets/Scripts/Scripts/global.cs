/*
 * Scene-wide singleton that other scripts reach through global.instance, set in Awake. It holds
 * tuning values, the started flag and keyed callback tables. On its first Update it runs every
 * registered init callback once, and every frame it re-sorts all characters and writes the
 * leaderboard into billbordUI. letterStateOn and letterStateOff switch the challenge letter phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class global : MonoBehaviourEx
{
    public static global instance;
    public GameObject npc;
    public static string playMode = string.Empty;
    public float walkSpeed = 1.5f;
    public float playerSpeed = 1.6f;
    public float maxSpeed = 6;
    public float bumperForce = 1;
    public float attackForce = 1;
    public float turnSpeed = 1f;
    public float force = 1f;
    public float roi = 10f;
    public float navigateDistance = 10f;
    public float reachDistance = 1f;
    public float spawnNum = 10;
    public float spawnRange = 1;
    public bool displayobstacle = true;
    /// <summary>
    /// Keyed so each registration happens once per key; NavigatePoint adds its list reset under
    /// "Navigate".
    /// </summary>
    public Dictionary<string, System.Action> clears = new Dictionary<string, System.Action>();
    public Dictionary<string, System.Action> inites = new Dictionary<string, System.Action>();
    public bool begined;
    public string letterState = "off";

    private void Awake()
    {

        instance = this;
        started = false;
    }
    void StartGame()
    {
        started = true;
    }
    public Player player;
    [HideInInspector]
    public bool started;

    bool inited;

    public GameObject billbordUI;

    void Update()
    {

        if (!inited)
        {
            inited = true;
            foreach (var init in inites.Values)
            {
                init();
            }
        }

        // Ranks characters by dieTime, then kill, then name, all mixed into one int. A later
        // dieTime comes first, and a 0.01 difference already weighs 1; each extra kill weighs 10,
        // and the name comparison breaks ties. For example, with equal dieTime, kills 3 and 1 give
        // 20, so the 3-kill character comes first.
        Character.Characters.Sort((Character a, Character b) => (int)((b.dieTime - a.dieTime) * 100 + (b.kill - a.kill) * 10 + a.showName.CompareTo(b.showName)));
        int offset = 10;
        // Name rows are children 10 to 10+spawnNum, and each portrait sits spawnNum+1 children
        // after its row. With spawnNum 10, the rows are 10 to 20 and the images are 21 to 31.
        for (int i = offset; i < offset + global.instance.spawnNum + 1; i++)
        {
            Transform t = billbordUI.transform.GetChild(i);
            if (i - offset < Character.Characters.Count)
            {
                t.GetComponent<Text>().text = Character.Characters[i - offset].showName;
                if (player.spriteMap.ContainsKey(Character.Characters[i - offset]))
                {
                    billbordUI.transform.GetChild(i + (int)global.instance.spawnNum + 1).GetComponent<Image>().sprite = player.spriteMap[Character.Characters[i - offset]];
                }
                else
                {
                    Debug.Log(Character.Characters[i - offset].showName + "not found");
                }

                // The top three are gold and the rest grey, and the player is green whatever its
                // place.
                if (i - offset < 3)
                {
                    t.GetComponent<Text>().color = new Color(1f, 0.75f, 0);
                }
                else
                {
                    t.GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f);
                }
                if (Character.Characters[i - offset] == player)
                {
                    t.GetComponent<Text>().color = new Color(0f, 1f, 0f);

                }
            }
        }
    }

    public void letterStateOn()
    {
        letterState = "on";

        // utility.Lambda hands the body a callback to itself. While letterState stays "on" and
        // words[0] is not all upper case, the first word's sound plays after 0.5 s and then every
        // 3 s.
        WaitForSeconds(0.5f, utility.Lambda((System.Action a) =>
        {
            if (letterState.Equals("on") && !player.words[0].ToUpper().Equals(player.words[0]))
            {
                GameObject.Find(WordManager.instance.GetWords()[0]).GetComponent<AudioSource>().Play();
                WaitForSeconds(3f, a);
            }
        }));
    }

    public void letterStateOff()
    {
        // Setting "off" makes the next scheduled check in letterStateOn stop the repeating sound.
        letterState = "off";

        WordManager.instance.nextWord();
    }
}
