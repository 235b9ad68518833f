// The host's part of the scenes: Unity would load them from the editor's scene files, which are not
// written here; these builders make the objects that the scripts look up, in the layout they read.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static readonly string[] Words = { "cat", "dog", "pig", "cow", "sun", "bee", "bird", "fish", "duck", "frog", "lion", "apple" };

    public static void Register()
    {
        // The foreach variable is fresh on each pass, so each registered lambda keeps its own
        // scene name and builder. When the engine loads a scene, the lambda logs the name and then
        // runs that builder.
        foreach (var scene in new (string, System.Action)[] { ("splash", Splash), ("preStart", StartPage), ("figure", Figure) })
            Engine.RegisterScene(scene.Item1, () =>
            {
                System.Console.WriteLine("== scene " + scene.Item1);
                scene.Item2();
            });
    }

    /// <summary>
    /// Sets the parent before the active flag and returns the GameObject. Callers then either chain
    /// AddComponent on it or take its transform as the parent of the next level. That is how every
    /// path the scripts look up, such as "canvas/gameOver/nRank", is built.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Label and Picture return the component rather than the object, so a caller can hand it
    /// straight to a script field such as shop.priceUI or wx.image.
    /// </summary>
    static Text Label(Transform parent, string name) => Obj(name, parent).AddComponent<Text>();
    static Image Picture(Transform parent, string name) => Obj(name, parent).AddComponent<Image>();

    /// <summary>
    /// Both the texture and the sprite get the name. Code that reaches a sprite only through its
    /// texture, such as a material's mainTexture, can then still tell sprites apart by name.
    /// </summary>
    public static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// Builds 26 sprites from 'a' to 'z', named tag plus the letter, so the index is the letter's
    /// place in the alphabet. For example, Alphabet("gold_")[2] is named "gold_c".
    /// </summary>
    static List<Sprite> Alphabet(string tag) => Enumerable.Range('a', 26).Select(c => Blank(tag + (char)c)).ToList();

    /// <summary>
    /// The position is set after parenting, so it is the world position. The renderer is always
    /// added, while the BoxCollider is optional.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, int layer, bool collider = true)
    {
        GameObject g = Obj(name, parent);
        g.layer = layer;
        g.transform.position = position;
        g.AddComponent<Renderer>();
        if (collider) g.AddComponent<BoxCollider>();
        return g;
    }

    static void Splash()
    {
        GameObject splash = Obj("splash");
        splash.AddComponent<SplashPage>();
        // The quit dialog is built inactive under the splash object.
        Obj("quitDialog", splash.transform, false);
    }

    static void StartPage()
    {
        GameObject camera = Obj("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<preStart>();
        // PassParameter has to sit on the camera, beside the SetAttributeAction components added
        // below. Each of those sends "SetAttribute" only to its own object.
        camera.AddComponent<PassParameter>();
        // the menu's buttons: each mode's button sets playMode, then the start is reported; the pet stays the shop's
        foreach (string mode in new[] { "study", "challenge", "game" })
            SetAttribute(camera, mode, "playMode", SetAttributeAction.SetType.STRING, mode, "play");
        // This report starts on "play", the FinishMsg of every mode button. For example,
        // OnMsg("study") runs the "study" action, which sets PassParameter.playMode to "study" and
        // then sends OnMsg("play"), and that reports startGame.
        DataReportBehaviour report = camera.AddComponent<DataReportBehaviour>();
        report.BeginAction = "play";
        report.eventid = "startGame";
        Transform board = Obj("billboard").transform;
        camera.AddComponent<billbord>().billbordUI = board;
        // There are ten billboard rows. billbord.SetUI reads child 0 of each row as the name Text
        // and child 1 as the head Image, so Label must come before Picture here.
        for (int i = 0; i < 10; i++)
        {
            Transform row = Obj("row" + i, board).transform;
            Label(row, "name");
            Picture(row, "head");
        }
        // The two panels share one layout.
        PlayerPanel("Panel_16_9");
        PlayerPanel("Panel_4_3");
        Shop();
        GameObject rename = Obj("rename");
        // The InputField is a child of "rename" and is handed straight to setUserName.
        rename.AddComponent<setUserName>().userNameUI = Obj("input", rename.transform).AddComponent<InputField>();
        Label(null, "message");
        GameObject wechat = Obj("wechat");
        WxAuthorize wx = wechat.AddComponent<WxAuthorize>();
        // The ShareSDK component goes on the same object as WxAuthorize. The head picture and the
        // nickname field are its children.
        wx.ssdk = wechat.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
        wx.image = Picture(wechat.transform, "head");
        wx.userNameUI = Obj("nickname", wechat.transform).AddComponent<InputField>();
        WordBook();
    }

    /// <summary>
    /// Each call adds one more SetAttributeAction to g. Several can share an object because each
    /// one acts only on its own BeginAction. The name in property is looked up on PassParameter
    /// with public and static binding flags, and value is converted according to type.
    /// </summary>
    static void SetAttribute(GameObject g, string begin, string property, SetAttributeAction.SetType type, string value, string finish)
    {
        SetAttributeAction a = g.AddComponent<SetAttributeAction>();
        a.BeginAction = begin;
        a.FinishMsg = finish;
        a.ClassName = "PassParameter";
        a.Attributename = property;
        a.flags = new[] { BindingFlags.Public, BindingFlags.Static };
        a.type = type;
        a.value = value;
    }

    /// <summary>
    /// Children in order: background, player, gold. Under player: nickname, expBar, head, frame,
    /// level. The exp label sits under the fill Image, which starts on "fill" and answers with
    /// "filled".
    /// </summary>
    static void PlayerPanel(string name)
    {
        Transform panel = Obj(name).transform;
        Obj("background", panel);
        Transform player = Obj("player", panel).transform;
        Label(player, "nickname");
        Image bar = Picture(Obj("expBar", player).transform, "fill");
        SetImageFillAmount fill = bar.gameObject.AddComponent<SetImageFillAmount>();
        fill.BeginAction = "fill";
        fill.FinishMsg = "filled";
        Label(bar.transform, "exp");
        Picture(player, "head");
        Obj("frame", player);
        Label(player, "level");
        Label(Obj("gold", panel).transform, "coins");
    }

    static void Shop()
    {
        Transform root = Obj("shop").transform;
        ShopScript shop = root.gameObject.AddComponent<ShopScript>();
        shop.priceUI = Label(root, "price");
        shop.coinUI = Label(root, "coins");
        shop.items = Obj("items", root).transform;
        Transform pets = Obj("pets", root).transform;
        shop.r = pets.gameObject.AddComponent<rotateAction>();
        // There are twelve shop items, each with "owned" and "locked" children. There is one pet
        // per name from Player.PetNameMap, so item i and pet i share an index. Only pet 0 starts
        // active, and it becomes shop.animal.
        for (int i = 0; i < 12; i++)
        {
            Transform item = Obj("item" + i, shop.items).transform;
            Obj("owned", item);
            Obj("locked", item);
            Obj(Player.PetNameMap()[i], pets, i == 0);
        }
        shop.animal = pets.GetChild(0);
        shop.buyGroup = Obj("buyGroup", root).transform;
        // The buy group holds four siblings: buy, locked (which carries the unlock label), owned
        // and tooPoor.
        Obj("buy", shop.buyGroup);
        Label(Obj("locked", shop.buyGroup).transform, "unlock");
        Obj("owned", shop.buyGroup);
        Obj("tooPoor", shop.buyGroup);
        // The drag area's EventHandler is given the shop root as its target, and that root also
        // carries ShopScript.
        Obj("dragArea", root).AddComponent<EventHandler>().target = root.gameObject;
    }

    static void WordBook()
    {
        GameObject book = Obj("wordBook");
        setMyWords words = book.AddComponent<setMyWords>();
        words.wordInfors = WordInfos("wordInfors");
        words.letters = Alphabet("");
        // 2 pages × 2 rows × 4 cards gives 16 cards. Each card has learned, voice and picture
        // children plus six letter images. A path looks like
        // wordBook/page0/panel/row1/card3/letters/letter5.
        for (int page = 0; page < 2; page++)
        {
            Transform panel = Obj("panel", Obj("page" + page, book.transform).transform).transform;
            for (int row = 0; row < 2; row++)
            {
                Transform r = Obj("row" + row, panel).transform;
                for (int card = 0; card < 4; card++)
                {
                    Transform c = Obj("card" + card, r).transform;
                    Obj("learned", c);
                    Obj("voice", c);
                    Picture(c, "picture");
                    Transform letters = Obj("letters", c).transform;
                    for (int l = 0; l < 6; l++) Picture(letters, "letter" + l);
                }
            }
        }
    }

    /// <summary>
    /// Makes one child per entry of Words, named after the word. Its wordInfo gets a blank sprite
    /// of the same name and an AudioSource on the same object, which is what a lookup such as
    /// "wordInfos/cat" reaches.
    /// </summary>
    static Transform WordInfos(string name)
    {
        Transform infos = Obj(name).transform;
        foreach (string w in Words)
        {
            GameObject g = Obj(w, infos);
            wordInfo info = g.AddComponent<wordInfo>();
            info.word = w;
            info.picture = Blank(w);
            info.music = g.AddComponent<AudioSource>();
        }
        // The voice list pairs each word with a six-digit, one-based number. For example, "cat" at
        // index 0 gives "cat/sound_000001", and "apple" at index 11 gives "apple/sound_000012".
        // The pairs are joined by spaces.
        infos.gameObject.AddComponent<setVoice>().voices = string.Join(" ", Words.Select((w, i) => w + "/sound_" + (i + 1).ToString("000000")));
        return infos;
    }

    static void Figure()
    {
        Transform canvas = Obj("canvas").transform;
        Obj("crown", canvas);
        Obj("fps", canvas).AddComponent<Text>().gameObject.AddComponent<fps>();
        GameObject g = Obj("global");
        global world = g.AddComponent<global>();
        world.bumperForce = 100;
        world.attackForce = 300;
        // The NPC template is built under the inactive "prefabs" object and gets NPC on top of the
        // Character layout.
        world.npc = Character("npc", Obj("prefabs", null, false).transform);
        world.npc.AddComponent<NPC>();
        world.billbordUI = Obj("billboard", canvas);
        // one Graphic an object, as in Unity: the ranks' names at 10..20, their heads at 21..31
        for (int i = 0; i < 32; i++)
        {
            GameObject row = Obj("rank" + i, world.billbordUI.transform);
            if (i < 21) row.AddComponent<Text>();
            else row.AddComponent<Image>();
        }
        Obj("WordManager").AddComponent<WordManager>().wordInfos = WordInfos("wordInfos").gameObject;
        Obj("letterManage").AddComponent<letterManage>();
        Transform templates = Obj("templates").transform;
        // The ground template is on layer 10 and keeps its collider. It is placed at (1000, 0,
        // 1000), far from the floor tiles around the origin. The letter template nested inside
        // letterBall has no collider.
        Box("groundInstance", templates, new Vector3(1000, 0, 1000), 10);
        Box("letter", Box("letterBall", templates, new Vector3(1000, 0, 1000), 0, false).transform, new Vector3(1000, 0, 1000), 0, false);
        GameObject floor = Obj("floor");
        floor.AddComponent<GenerateGround>();
        // Places tiles at x − 4.5 and z − 4.5, so 100 tiles cover −4.5..4.5 one unit apart. For
        // example, x = 1, z = 2 is "tile12" at (−3.5, 0, −2.5), and the names stay unique because
        // both digits are single.
        for (int x = 0; x < 10; x++)
            for (int z = 0; z < 10; z++)
                Obj("tile" + x + z, floor.transform).transform.position = new Vector3(x - 4.5f, 0, z - 4.5f);
        for (int i = 0; i < 10; i++)
        {
            // Uses ten angles π/5 (36°) apart, with spawn points on a circle of radius 3.5 and
            // navigation points on a circle of radius 2, both at height 1. For example, i = 0
            // gives spawn (3.5, 1, 0) and navigate (2, 1, 0).
            float a = i * Mathf.PI / 5;
            Box("spawn" + i, null, new Vector3(3.5f * Mathf.Cos(a), 1, 3.5f * Mathf.Sin(a)), 0, false).AddComponent<SpawnPoint>();
            Box("navigate" + i, null, new Vector3(2 * Mathf.Cos(a), 1, 2 * Mathf.Sin(a)), 0, false).AddComponent<NavigatePoint>();
        }
        // The rock and the tree are on layer 9 and keep their colliders, unlike the spawn and
        // navigation markers.
        Box("rock", null, new Vector3(0, 1, 4), 9).AddComponent<obstacle>();
        Box("tree", null, new Vector3(-4, 1, 0), 9).AddComponent<obstacle>();
        world.player = PlayerObject(canvas, world.billbordUI);
    }

    /// <summary>
    /// Characters are on layer 11 at (0, 1, 0) with a Rigidbody and a BoxCollider. The body holds
    /// one child per pet name, all active. The left eye's peer is the right eye, and the crown
    /// starts inactive.
    /// </summary>
    static GameObject Character(string name, Transform parent)
    {
        GameObject c = Obj(name, parent);
        c.layer = 11;
        c.transform.position = new Vector3(0, 1, 0);
        c.AddComponent<Rigidbody>();
        c.AddComponent<BoxCollider>();
        Transform body = Obj("body", c.transform).transform;
        for (int i = 0; i < 12; i++) Obj(Player.PetNameMap()[i], body);
        Transform eyes = Obj("eyes", c.transform).transform;
        eyeAnimate left = Obj("eyeLeft", eyes).AddComponent<eyeAnimate>();
        left.peer = Obj("eyeRight", eyes).AddComponent<eyeAnimate>();
        Obj("crown", c.transform, false);
        return c;
    }

    static Player PlayerObject(Transform canvas, GameObject billboard)
    {
        GameObject g = Character("player", null);
        Player p = g.AddComponent<Player>();
        DataReportBehaviour report = g.AddComponent<DataReportBehaviour>();
        // The player's report starts on "end" and carries the event id "gameOver".
        report.BeginAction = "end";
        report.eventid = "gameOver";
        // There are two alphabets, grey_a.. and gold_a.., indexed by letter.
        p.letters = Alphabet("grey_");
        p.letters2 = Alphabet("gold_");
        p.billbordUI = billboard;
        p.wordsUI = Obj("words", canvas);
        // Nine word slots, each an Image with six letter images.
        for (int i = 0; i < 9; i++) Letters(Obj("word" + i, p.wordsUI.transform).AddComponent<Image>().transform);
        p.wordUI = Obj("word", Obj("wordPanel", canvas).transform);
        // The word panel's children in order are up (0), down (1) and picture (2).
        Letters(Obj("up", p.wordUI.transform).transform);
        Transform down = Obj("down", p.wordUI.transform).transform;
        Letters(down);
        // Each of the six letters under "down" gets a two-frame GIF that starts on the message
        // "0".
        for (int i = 0; i < down.childCount; i++)
        {
            GIF gif = down.GetChild(i).gameObject.AddComponent<GIF>();
            gif.BeginAction = "0";
            gif.frames = new List<Sprite> { Blank("hint"), Blank("blank") };
        }
        Picture(p.wordUI.transform, "picture");
        p.flashUI = Obj("flash", canvas);
        // The game-over panel starts inactive and holds nRank, nKill and nGold as TextMeshPro
        // texts, plus the record2 label. The checked tag also starts inactive.
        p.gameOverUI = Obj("gameOver", canvas, false);
        foreach (string n in new[] { "nRank", "nKill", "nGold" }) Obj(n, p.gameOverUI.transform).AddComponent<TextMeshProUGUI>();
        Label(p.gameOverUI.transform, "record2");
        p.checkedTag = Obj("checked", canvas, false);
        return p;
    }

    static void Letters(Transform parent)
    {
        // Each letter row has six images, letter0 to letter5.
        for (int i = 0; i < 6; i++) Picture(parent, "letter" + i);
    }
}
