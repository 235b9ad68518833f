// The start: does Unity's part as host. It loads the scenes, runs the stand-in's frame loop, hands the
// player's taps, drags and keys to the scripts, and prints what the screen shows. No rule of the game is here.
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// GetComponent gives null when the object has no Text, so a path to any other object throws
    /// here.
    /// </summary>
    static string Show(string path) => Transform(path).GetComponent<Text>().text;

    // "a/b/c": the object a, then children by name.
    public static Transform Transform(string path)
    {
        // Only the first name goes through GameObject.Find, which sees active objects alone. Later
        // names are matched in the child lists, inactive children included, and First throws when
        // no child has the name.
        string[] names = path.Split('/');
        Transform t = GameObject.Find(names[0]).transform;
        foreach (string n in names.Skip(1))
            t = Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.name == n);
        return t;
    }

    public static T Find<T>(string path) => Transform(path).GetComponent<T>();

    // The splash, then the start page, once the server has answered with the player's panel.
    public static void OpenStartPage()
    {
        Scenes.Register();
        Engine.LoadScene("splash");
        Engine.Run(1);
        Engine.LoadScene("preStart");
        WaitForStartPage();
    }

    static void WaitForStartPage()
    {
        // Polls for at most 10 simulated seconds, which is 500 frames of 0.02 s. The result is not
        // checked, so the run goes on either way, and then one more second passes.
        Engine.RunUntil(() => Show("Panel_16_9/gold/coins") != string.Empty, 10);
        Engine.RunSeconds(1);
    }

    static void ShowGoldAndLevel()
    {
        Console.WriteLine("gold: " + Show("Panel_16_9/gold/coins"));
        Console.WriteLine("level: " + Show("Panel_16_9/player/level"));
    }

    public static void Tap(string path, float drag)
    {
        EventHandler handler = Find<EventHandler>(path);
        handler.OnPointerDown(new PointerEventData());
        handler.OnDrag(new PointerEventData { delta = new Vector2(drag, 0) });
        handler.OnPointerUp(new PointerEventData());
    }

    /// <summary>
    /// Heading about the vertical axis in degrees: forward (0,0,1) gives 0, and forward (1,0,0)
    /// gives 90.
    /// </summary>
    static float Turn(Transform t) => Mathf.Atan2(t.forward.x, t.forward.z) * 180 / Mathf.PI;

    static string Owned() => string.Join(" ", Player.GetAnimals().Where(a => a.Value == 1).Select(a => Player.PetNameMap()[a.Key]));

    public static void Main(string[] args)
    {
        string command = args.Length > 0 ? args[0] : "start";
        OpenStartPage();
        switch (command)
        {
            case "start":
                // Press only queues the key. The next frame copies it into Input and the one after
                // clears it, so Escape is down for exactly this one frame.
                Engine.Press(KeyCode.Escape);
                Engine.Run(1);
                Console.WriteLine("player id: " + PassParameter.playerId);
                Console.WriteLine("nickname: " + Show("Panel_16_9/player/nickname"));
                ShowGoldAndLevel();
                Console.WriteLine("exp: " + Show("Panel_16_9/player/expBar/fill/exp") + ", bar " + Find<Image>("Panel_16_9/player/expBar/fill").fillAmount);
                Console.WriteLine("pets: " + Owned());
                Transform board = Transform("billboard");
                Console.WriteLine("billboard: " + string.Join(" ", Enumerable.Range(0, board.childCount).Select(i => board.GetChild(i).GetChild(0).GetComponent<Text>().text)));
                Console.WriteLine("quit dialog open: " + Transform("splash").GetChild(0).gameObject.activeSelf);
                break;
            case "shop":
                ShopScript shop = Find<ShopScript>("shop");
                foreach (string a in args.Skip(1))
                {
                    // A number picks the child of items at that index, and any word other than buy
                    // makes int.Parse throw. With "shop 2 buy" the third item is chosen, two
                    // frames run, and then buy is pressed if its button shows.
                    if (a != "buy") shop.Choose(shop.items.GetChild(int.Parse(a)).gameObject);
                    else if (shop.buyGroup.GetChild(0).gameObject.activeSelf) shop.buy(); // the buy button; where it is hidden, nothing is pressed
                    Engine.Run(2);
                }
                // No frame runs between this reading and the next one, so the difference comes
                // from the drag alone and not from rotateAction turning the preview in Update.
                float before = Turn(Transform("shop/pets"));
                Tap("shop/dragArea", -60);
                Console.WriteLine("price: " + Show("shop/price"));
                Console.WriteLine("unlock: " + Show("shop/buyGroup/locked/unlock"));
                Console.WriteLine("shown: " + Enumerable.Range(0, shop.buyGroup.childCount).Select(shop.buyGroup.GetChild).First(t => t.gameObject.activeSelf).name);
                Console.WriteLine("coins: " + Show("shop/coins"));
                Console.WriteLine("pets: " + Owned() + ", skin " + PassParameter.playerSkin);
                Console.WriteLine("preview turned by the drag: " + (Turn(Transform("shop/pets")) - before) + " degrees");
                break;
            case "rename":
                // OnEndEdit is called directly once the text is set, and three frames then run
                // before anything is read.
                Find<InputField>("rename/input").text = args[1];
                Find<setUserName>("rename").OnEndEdit();
                Engine.Run(3);
                Console.WriteLine("message: " + Show("message"));
                Console.WriteLine("nickname: " + PassParameter.playerNickName);
                break;
            case "wechat":
                GameObject wechat = GameObject.Find("wechat"); // none once WxAuthorize.setUI has hidden the bound account's button
                if (wechat != null)
                {
                    wechat.GetComponent<cn.sharesdk.unity3d.ShareSDK>().signedIn = new Hashtable
                    {
                        { "nickname", args[1] }, { "unionid", args[2] }, { "icon", "http://avatar.example/head/" + args[2] }
                    };
                    wechat.GetComponent<WxAuthorize>().Authorize();
                    Engine.Run(10);
                }
                Console.WriteLine("player id: " + PassParameter.playerId);
                Console.WriteLine("nickname: " + Show("Panel_16_9/player/nickname"));
                Console.WriteLine("login button hidden: " + (wechat == null || !wechat.activeSelf));
                break;
            case "words":
                Transform book = Transform("wordBook");
                // Sixteen slots make two pages of two rows of four: i / 8 picks the page, i / 4 %
                // 2 the row under the page's first child, and i % 4 the column. For example, i =
                // 13 is page 1, row 1, column 1.
                foreach (Transform card in Enumerable.Range(0, 16).Select(i => book.GetChild(i / 8).GetChild(0).GetChild(i / 4 % 2).GetChild(i % 4)).Where(c => c.gameObject.activeSelf))
                {
                    Transform letters = card.GetChild(3);
                    // Child 2's sprite name is the word, and child 3 holds the letters, of which
                    // only active ones are spelled. The voice comes from the active object named
                    // after the word; when there is none, Find returns null and this line throws.
                    Console.WriteLine(card.GetChild(2).GetComponent<Image>().sprite.name + ": letters "
                        + string.Concat(Enumerable.Range(0, letters.childCount).Select(letters.GetChild).Where(l => l.gameObject.activeSelf).Select(l => l.GetComponent<Image>().sprite.name))
                        + ", learned " + card.GetChild(0).gameObject.activeSelf
                        + ", voice " + GameObject.Find(card.GetChild(2).GetComponent<Image>().sprite.name).GetComponent<AudioSource>().clip?.name);
                }
                // This is child 1 of the first slot's card. The playing sources are read at once,
                // with no frame run in between.
                book.GetComponent<setMyWords>().Voice(book.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(1).gameObject);
                Console.WriteLine("played: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.name + " " + s.clip.name)));
                break;
            case "game":
                Match(args.Length > 1 ? args[1] : "study", args.Length > 2 ? float.Parse(args[2]) : 30);
                if (args.Contains("menu"))
                {
                    global.instance.player.mainMenu(); // the menu button, as the game-over panel's
                    WaitForStartPage();
                    ShowGoldAndLevel();
                }
                break;
            default:
                Console.WriteLine("commands: start | shop <index>... [buy] | rename <name> | wechat <nickname> <unionid> | words | game <study|challenge|game> [seconds] [menu]");
                break;
        }
    }

    // The mode's button on the start page, then the match scene.
    public static void OpenMatch(string mode)
    {
        // Each component on Main Camera with an OnMsg method gets the mode, so the action whose
        // BeginAction matches it runs. The match scene is then loaded without waiting for that
        // action.
        GameObject.Find("Main Camera").SendMessage("OnMsg", mode);
        Engine.LoadScene("figure");
    }

    // Chooses the mode on the start page, then plays the match for the simulated seconds given.
    public static void Match(string mode, float seconds)
    {
        OpenMatch(mode);
        global scene = null;
        // second counts the whole run. t counts seconds in the current scene and goes back to 0
        // whenever global.instance is a different object from the one seen before; scene starts as
        // null, so the first pass sets it.
        for (int second = 0, t = 0; second < seconds; second++, t++)
        {
            // the scene's timeline starts again with each match
            if (!ReferenceEquals(scene, global.instance)) (scene, t) = (global.instance, 0);
            // StartGame goes out in the scene's third second, when t = 2.
            if (mode == "game" && t == 2) scene.SendMessage("StartGame");
            // Letters go on at t = 1, 21, 41 and off at t = 20, 40, so each 20-second cycle has
            // them on for 19 seconds.
            if (mode == "challenge" && t % 20 == 1) scene.SendMessage("letterStateOn");
            if (mode == "challenge" && t % 20 == 0 && t > 0) scene.SendMessage("letterStateOff");
            Steer();
            Engine.RunSeconds(1);
            // Reports come every fifth second and after the last one. For 7.5 seconds, the loop
            // runs second 0 to 7 and reports at 5 and 8.
            if (second % 5 == 4 || second + 1 >= seconds) Report(second + 1);
        }
    }

    // The child's finger: towards the nearest letter (in challenge mode the one the word needs next, as
    // Character takes them only in order), or back to the middle of the floor.
    static void Steer()
    {
        Player p = global.instance.player;
        if (p == null || !p.gameObject.activeInHierarchy) return;
        Vector3 target = new Vector3(0, 0, 0);
        // next is the index, in the first word, of the letter needed next. It stays -1 outside
        // challenge mode or when there are no words, and then any non-blank letter will do.
        int next = PassParameter.playMode == "challenge" && p.words.Count > 0 ? p.getNextChar(p.words[0]) : -1;
        letterScript letter = letterManage.instance.letters.Where(l => l.letter != ' ' && (next == -1 || l.letter == p.words[0][next]))
            .OrderBy(l => (l.transform.position - p.transform.position).magnitude).FirstOrDefault();
        // A letter is chased only while the player is within 3.5 of the origin. Beyond that, or
        // when no letter is found, the target stays at the origin.
        if (letter != null && p.transform.position.magnitude < 3.5f) target = letter.transform.position;
        Vector3 way = target - p.transform.position;
        p.SendMessage("OnFingerDown", new FingerDownEvent { Position = new Vector2(0, 0) });
        // The drag points along the floor direction, scaled to length 50: a way of (3, 0, 4) gives
        // (30, 40).
        p.SendMessage("OnDrag", new DragGesture { Position = new Vector2(way.x, way.z).normalized * 50, DeltaMove = new Vector2(5, 5) });
    }

    static void Report(float second)
    {
        Console.WriteLine("== " + second + " s");
        if (global.instance == null) return;
        Transform board = global.instance.billbordUI.transform;
        // Range(10, 11) yields children 10 to 20, which is eleven rows.
        Console.WriteLine("ranking: " + string.Join(", ", Enumerable.Range(10, 11).Select(i => board.GetChild(i).GetComponent<Text>().text)));
        Console.WriteLine("words: " + string.Join(" ", global.instance.player.words) + ", gold " + Player.coin);
        Console.WriteLine("fps: " + Show("canvas/fps"));
        Console.WriteLine("eyes: " + global.instance.player.transform.GetChild(1).GetChild(0).localScale.y); // player/eyes/eyeLeft
        GameObject over = global.instance.player.gameOverUI;
        if (over != null && over.activeSelf)
            Console.WriteLine("game over: rank " + over.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text
                + ", kills " + over.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text
                + ", gold " + over.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text);
    }
}
