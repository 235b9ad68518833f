/*
 * Spawn markers hide their renderer and register in a shared static list. The first marker to
 * start installs global clear and init callbacks under the "spawn" key. The init callback places
 * NPCs at random markers; the clear callback empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LitJson;

public class SpawnPoint : MonoBehaviour
{
    public static List<SpawnPoint> SpawnPoints = new List<SpawnPoint>();
    // Use this for initialization
    void Start()
    {
                
        if (!global.instance.clears.ContainsKey("spawn"))
        {
            global.instance.clears["spawn"] = () => {
                SpawnPoints.Clear();
            };
        }
        if (!global.instance.inites.ContainsKey("spawn"))
        {
            global.instance.inites["spawn"] = () => {
                int spawnedNum = 0;
                float spawnRange = global.instance.spawnRange;
                // Picks markers at random without replacement, up to spawnNum, and stops early if
                // the markers run out. Each NPC is offset on x and z by up to ±spawnRange and
                // takes the marker's rotation.
                while (spawnedNum < global.instance.spawnNum && SpawnPoints.Count > 0)
                {
                    spawnedNum++;
                    SpawnPoint p = SpawnPoints[UnityEngine.Random.Range(0, SpawnPoints.Count)];
                    SpawnPoints.Remove(p);
                    Instantiate(global.instance.npc, p.transform.position + new Vector3(UnityEngine.Random.Range(-spawnRange, spawnRange), 0, UnityEngine.Random.Range(-spawnRange, spawnRange)), p.transform.rotation);
                }
            };
        }
        GetComponent<Renderer>().enabled = false;
        SpawnPoints.Add(this);

        
    }
}
