// Stand-in for the game's server and its report server (not their code): one HttpListener on loopback,
// the players kept in memory, answering as the game's scripts read the answers. Any other path serves a
// small blank PNG (the head pictures).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

public class GameServer
{
    class Account
    {
        public string name, head, wxid = string.Empty, pets = "{}";
        public int exp, gold = 1000;
    }

    static readonly byte[] blankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, Account> players = new Dictionary<string, Account>();
    readonly string prefix;
    int nextId = 10001;
    // Each reported event as "eventid extend".
    public readonly List<string> events = new List<string>();

    public GameServer(string prefix)
    {
        this.prefix = prefix;
        listener.Prefixes.Add(prefix);
    }

    static void Main(string[] args)
    {
        var server = new GameServer(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
        server.Start();
        Console.WriteLine("game server stand-in listening on " + server.prefix);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try { Answer(listener.GetContext()); }
                catch (Exception) when (!listener.IsListening) { }
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Close();

    void Answer(HttpListenerContext context)
    {
        var query = (context.Request.Url.Query.TrimStart('?')).Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty);
        string path = context.Request.Url.AbsolutePath, answer;
        int status = 200;
        lock (players)
        {
            if (path == "/ppg_server/xingwawa/index.php" && query.GetValueOrDefault("m") == "xingwawa") answer = Game(query, ref status);
            else if (path == "/report_server/game/index.php" && query.GetValueOrDefault("a") == "data_upload") answer = Report(query);
            else
            {
                Send(context, 200, "image/png", blankPng);
                return;
            }
        }
        Send(context, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(answer));
    }

    static void Send(HttpListenerContext context, int status, string type, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }

    string Game(Dictionary<string, string> q, ref int status)
    {
        string action = q.GetValueOrDefault("a"), id = q.GetValueOrDefault("id") ?? string.Empty;
        if (action == "create_guest_account")
        {
            id = (nextId++).ToString();
            players[id] = new Account { name = "游客" + id, head = prefix + "head/" + id + ".png" };
            return id;
        }
        if (action == "get_id_from_wx")
            return players.FirstOrDefault(p => p.Value.wxid == q["wxid"] && q["wxid"] != string.Empty).Key ?? "no user";
        if (!players.TryGetValue(id, out Account a))
        {
            status = 404;
            return "no user";
        }
        switch (action)
        {
            case "get_player_info": return string.Join(",", WebUtility.UrlEncode(a.name), a.head, a.wxid, a.exp, a.gold);
            case "get_pet_info": return WebUtility.UrlEncode(a.pets);
            case "set_pet_info": a.pets = q["pet_info"]; break;
            case "modify_gold": a.gold = int.Parse(q["gold"]); break;
            case "modify_exp": a.exp = int.Parse(q["exp"]); break;
            case "set_wx_name": a.name = q["name"]; break;
            case "bind_wx":
                a.wxid = q["wxid"];
                a.head = q["wxhead"];
                break;
            case "set_name":
                string name = q["name"];
                if (name.Length > 10) return "nametoolong";
                if (!Regex.IsMatch(name, "^[\u4e00-\u9fa5A-Za-z0-9]+$")) return "wrongname";
                if (players.Any(p => p.Key != id && p.Value.name == name)) return "samename";
                a.name = name;
                return "success";
            default:
                status = 400;
                return "unknown action";
        }
        return "success";
    }

    string Report(Dictionary<string, string> q)
    {
        using (var doc = JsonDocument.Parse(q["bigdata"]))
            foreach (var e in doc.RootElement.EnumerateArray())
            {
                string line = e.GetProperty("eventid").GetString() + " " + (e.TryGetProperty("extend", out var x) ? x.GetRawText() : "{}");
                lock (events) events.Add(line);
                Console.WriteLine("report: " + line);
            }
        return "success";
    }
}
