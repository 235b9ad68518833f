using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: the game server stand-in on a free loopback port, a fresh world and a new player's saved data.
public abstract class Game
{
    static GameServer server;

    protected Game()
    {
        // The server is started once and shared by every test. The assembly attribute runs tests
        // one at a time, so the static server, global and PlayerPrefs are never used by two tests
        // at once.
        if (server == null)
        {
            // Port 0 makes the OS pick a free loopback port. The probe is stopped before
            // GameServer starts so that the server can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new GameServer(host + "/");
            server.Start();
            Environment.SetEnvironmentVariable("WWW_HOST", host);
        }
        // what a match leaves in static lists, as Player.clear does when one ends
        if (global.instance is global last)
            foreach (var clear in last.clears.Values) clear();
        Engine.Reset();
        // Each test gets a new folder under the temp path, so saved files from one test never
        // reach another.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "xingwawa-" + Guid.NewGuid());
        // A fixed seed makes the match's random choices repeat from run to run.
        UnityEngine.Random.InitState(7);
        Player.clearAnimals();
    }

    protected static List<string> Events => server.events;
    protected static string Text(string path) => Program.Find<Text>(path).text;
    protected static string Shown(Transform group) => Enumerable.Range(0, group.childCount).Select(group.GetChild).Single(t => t.gameObject.activeSelf).name;
    protected static Player player => global.instance.player;

    // A call to the server as the scripts make it; the answer's text.
    protected static string Ask(string query) =>
        new WWW("http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=" + query).text;

    protected static string[] Info(string id) => Ask("get_player_info&id=" + id).Split(',');

    protected static void Reload()
    {
        Engine.LoadScene("preStart");
        Engine.RunSeconds(1);
    }

    protected static void StartMatch(string mode)
    {
        Program.OpenStartPage();
        Program.OpenMatch(mode);
        // Waits for 11 characters (the player and 10 NPCs). In modes other than "game" it also
        // waits for the match to start, with a limit of 5.
        Engine.RunUntil(() => Character.Characters.Count == 11 && (mode == "game" || global.instance.started), 5);
        Engine.Run(1);
    }

    // The tile under a character, as Character.FixedUpdate finds it, and a letter laid on it as letterScript does.
    protected static letterScript Under(Character c)
    {
        // The mask 1 << 10 hits only layer 10, where each tile's first child lies. With no tile
        // within 10 units, hit.collider is null and the next line throws.
        Physics.Raycast(c.transform.position, new Vector3(0, -1, 0), out RaycastHit hit, 10, 1 << 10);
        return hit.collider.transform.parent.GetComponent<letterScript>();
    }

    protected static void Lay(char c)
    {
        letterScript tile = Under(player);
        // The total rises only when a blank tile gets a letter, so laying a letter on a filled
        // tile is not counted twice.
        if (tile.letter == ' ') letterManage.instance.total++;
        tile.letter = c;
        tile.transform.GetChild(1).gameObject.SetActive(true);
        Engine.Run(1);
    }

    // Off the floor, each at a place of its own.
    protected static void Fall(Character c) => c.transform.position = new Vector3(20 + 3 * Character.Characters.IndexOf(c), 1, 0);
}
