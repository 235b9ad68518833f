/*
 * Runs the human-controlled character. At start it hides the UI panels of other play modes and
 * names the NPCs and itself, and each frame it draws word progress and checks for a win.
 * FixedUpdate and Update do nothing until global.instance.started is set. A round ends through
 * onWin or ondie, and both run gain. gain ranks Characters with the shared sort rule, adds gold
 * and experience to the static totals, reports and uploads them, and calls replay after five
 * seconds. The static tables of level thresholds, animals and skin names outlive the scene.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player : Character
{
    /// <summary>
    /// Indexed by alphabet position, 0 for a. letters2 draws letters written upper-case in a word,
    /// and letters draws lower-case ones.
    /// </summary>
    public List<Sprite> letters = new List<Sprite>();
    public List<Sprite> letters2 = new List<Sprite>();
    /// <summary>
    /// Static, so both totals carry across rounds and scene loads. coin starts at 1000 once per
    /// run.
    /// </summary>
    public static int exp;
    public static int coin = 1000;
    static List<int> levels;
    /// <summary>
    /// Builds the 13 ascending experience thresholds, 0 to 150000, on first call only.
    /// </summary>
    public static List<int> getLevels()
    {
        if (levels == null)
        {
            levels = new List<int>();
            levels.Add(0);
            levels.Add(50);
            levels.Add(200);
            levels.Add(800);
            levels.Add(2000);
            levels.Add(5000);
            levels.Add(11000);
            levels.Add(20000);
            levels.Add(33000);
            levels.Add(51000);
            levels.Add(75000);
            levels.Add(110000);
            levels.Add(150000);
        }
        return levels;
    }
    /// <summary>
    /// Returns one less than the index of the first threshold above exp. For exp 100 the first
    /// larger threshold is 200 at index 2, giving level 1. For exp 0 it is 50 at index 1, giving
    /// level 0. From 150000 upward no threshold is larger, and the result is the list count, 13.
    /// Calling getLevels in the loop condition fills levels before it is indexed.
    /// </summary>
    public static int GetLevel(int exp)
    {
        for (int i = 0; i < getLevels().Count; i++)
        {
            if (levels[i] > exp)
            {
                return i - 1;
            }
        }
        return levels.Count;
    }
    public static int GetLevel()
    {
        return GetLevel(Player.exp);
    }

    static Dictionary<int, int> _animals;

    /// <summary>
    /// Keys 0 to 19 start at 0, except keys 0 and 1, which start at 1. clearAnimals drops the table
    /// so the next call rebuilds these defaults.
    /// </summary>
    public static Dictionary<int, int> GetAnimals()
    {
        if (_animals == null)
        {
            _animals = new Dictionary<int, int>();
            for (int i = 0; i < 20; i++)
            {
                _animals[i] = 0;
            }
            _animals[0] = 1;
            _animals[1] = 1;
        }
        return _animals;
    }
    public static void clearAnimals()
    {
        _animals = null;
    }

    static Dictionary<int, string> _petNameMap;
    /// <summary>
    /// Maps skin indexes 0 to 11 to the pet text sent in reports. A skin index outside that range
    /// makes the lookup throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<int, string> PetNameMap()
    {
        if (_petNameMap == null)
        {
            _petNameMap = new Dictionary<int, string>();
            _petNameMap[0] = "zhu";
            _petNameMap[1] = "niu";
            _petNameMap[2] = "laoshu";
            _petNameMap[3] = "xiong";
            _petNameMap[4] = "youzhu";
            _petNameMap[5] = "eyu";
            _petNameMap[6] = "hema";
            _petNameMap[7] = "hu";
            _petNameMap[8] = "xiniu";
            _petNameMap[9] = "shizi";
            _petNameMap[10] = "yeniu";
            _petNameMap[11] = "daxiang";
        }
        return _petNameMap;
    }
    public GameObject billbordUI;
    public GameObject wordsUI;

    public GameObject wordUI;
    public GameObject flashUI;
    public Dictionary<Character, Sprite> spriteMap = new Dictionary<Character, Sprite>();
    public Sprite fullImage;
    private float beginTime;
    /// <summary>
    /// complete is set by gain and stops mainMenu from sending an exit report. wined stops ondie
    /// from repeating the end-of-round steps after onWin.
    /// </summary>
    private bool complete = false;
    private bool wined = false;
    public override int getSkinIndex()
    {
        return PassParameter.playerSkin;
    }
    protected override void Start()
    {
        base.Start();
        beginTime = Time.time;
        // Integer Random.Range excludes its upper bound, so the message carries 1, 2 or 3.
        SendMessage("OnMsg", UnityEngine.Random.Range(1,4).ToString(), SendMessageOptions.DontRequireReceiver);
        Debug.Log("playMode:"+PassParameter.playMode);
        // Each panel stays active only in its own mode: the word list in study, the single-word
        // panel's parent in challenge, and flash in game.
        if (false == PassParameter.playMode.Equals("study"))
        {
            wordsUI.SetActive(false);
        }
        if (false == PassParameter.playMode.Equals("challenge"))
        {
            wordUI.transform.parent.gameObject.SetActive(false);
        }
        if (false == PassParameter.playMode.Equals("game"))
        {
            flashUI.SetActive(false);
        }
        WaitForEndOfFrame(() =>
        {
            string names =PlayerPrefs.GetString("names");
            string[] nameList =names.Split('，');
            string heads =PlayerPrefs.GetString("heads");
            string[] headNames =heads.Split('，');
            
            // nameIndex rises before use, so the first NPC takes entry 1 of each saved list and
            // entry 0 is never read. Each list needs one more entry than the number of NPCs among
            // the first spawnNum + 1 characters.
            int nameIndex=0;
            for (int index = 0; index < global.instance.spawnNum + 1; index++)
            {
                NPC npc = Characters[index] as NPC;
                if (npc != null)
                {
                    nameIndex++;
                    Sprite sprite = Resources.Load<Sprite>("wx_head/"+headNames[nameIndex]);
                    spriteMap[npc] = sprite;
                    npc.SetShowName(nameList[nameIndex]);
                }
                else
                {
                    // The reply is comma-separated. Field 0 is the URL-escaped display name, and
                    // field 1 is the escaped portrait address, which downloads separately and
                    // fills spriteMap later. Outside game mode the round starts as soon as the
                    // reply arrives.
                    WaiteForWWW(string.Format("http://game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=get_player_info&id={0}", PassParameter.playerId), (www) => {
                       string[] strings= www.text.Split(',');
                       showName = WWW.UnEscapeURL(strings[0]);
                       CoroutineEx.DownLoadSprite(this, WWW.UnEscapeURL(strings[1]), (sprite) =>
                            {
                                spriteMap[this] = sprite;
                            }
                        );
                        if (false == PassParameter.playMode.Equals("game")) {
                            global.instance.started = true;
                        }
                    });
                }
            }
        });
    }
    /// <summary>
    /// Physics steps wait for the round to start and stop once this player is dead.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (!global.instance.started)
            return;
        if (alive == false)
            return;
        base.FixedUpdate();
    }
    protected void Update()
    {
        if (!global.instance.started)
            return;
        // Sorts by dieTime descending, then kills descending, then name. With dieTimes 5 and 3 the
        // first term is (3-5)*100 = -200, so the dieTime-5 character comes first. One extra kill
        // weighs only 10. The float sum is truncated to int. ondie, gain and reportExit repeat the
        // same rule, so ranks agree.
        Characters.Sort((Character a, Character b) =>
            {
                return (int)((b.dieTime - a.dieTime) * 100 + (b.kill - a.kill) * 10 + a.showName.CompareTo(b.showName));
            }
        );
        if (Characters.Count > 1)
        {
            // Fires the win only when exactly one character is alive and it is this player. The
            // Count guard keeps a one-character list out of this check.
            if (Characters.Select(a => a.alive == true ? 1 : 0).Sum() == 1)
            {
                if (alive)
                {
                    onWin();
                }
            }
        }
        if (PassParameter.playMode.Equals("study"))
        {

            // In study mode there is one child per word slot and one grandchild per letter. Slots
            // beyond the word count are hidden.
            for (int i = 0; i < wordsUI.transform.childCount; i++)
            {
                Transform child = wordsUI.transform.GetChild(i);
                if (i < words.Count)
                {
                    // A local flag, separate from the field of the same name. It stays true only
                    // if every letter of the word is upper-case.
                    bool complete = true;
                    for (int j = 0; j < child.childCount; j++)
                    {
                        GameObject letter = child.GetChild(j).gameObject;
                        letter.transform.localScale = new Vector3(0.5f, 0.8f, 1f);
                        if (j < words[i].Length)
                        {
                            char c = words[i][j];
                            // An upper-case letter is shifted by 32 to its lower-case code and
                            // drawn from letters2. A lower-case one uses letters and marks the
                            // word unfinished. For "CAt", C and A use letters2, t uses letters,
                            // and the slot is not tinted.
                            if (c < 'a')
                            {
                                c += (char)32;
                                letter.GetComponent<Image>().sprite = letters2[c - 'a'];
                            }
                            else
                            {
                                letter.GetComponent<Image>().sprite = letters[c - 'a'];
                                complete = false;
                            }
                        }
                        else
                        {
                            letter.SetActive(false);
                        }
                    }
                    if (complete)
                    {
                        child.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                    }
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        else if (PassParameter.playMode.Equals("challenge"))
        {
            // Challenge mode shows only the first word. Its picture comes from the scene object
            // named after the word in lower case.
            if (global.instance.letterState.Equals("on"))
            {
                wordUI.SetActive(true);
                string wordText = words[0].ToLower();
                wordUI.transform.GetChild(2).GetComponent<Image>().sprite = GameObject.Find(wordText).GetComponent<wordInfo>().picture;
                Transform upTr = wordUI.transform.GetChild(0);
                Transform downTr = wordUI.transform.GetChild(1);
                // Counts the lower-case letters seen so far. Positions from the first lower-case
                // letter up to the second get message "0" when their GIF is inactive, and all
                // others get "refresh". For "CaT", C gets refresh, while a and T get "0".
                int missing = 0;
                for (int i = 0; i < upTr.childCount; i++)
                {
                    GameObject upletter = upTr.GetChild(i).gameObject;
                    GameObject downletter = downTr.GetChild(i).gameObject;
                    if (i < words[0].Length)
                    {
                        char c = words[0][i];
                        downletter.SetActive(true);
                        if (c < 'a') 
                        {
                            c += (char)32;
                            upletter.GetComponent<Image>().sprite = letters2[c - 'a'];
                            upletter.SetActive(true);
                        }
                        else
                        {
                            upletter.SetActive(false);
                            missing++;
                        }
                        if (missing == 1)
                        {
                            if (!downletter.GetComponent<GIF>().active)
                                downletter.SendMessage("OnMsg", "0", SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            downletter.SendMessage("OnMsg", "refresh", SendMessageOptions.DontRequireReceiver);
                    }
                    }
                    else
                    {
                        upletter.SetActive(false);
                        downletter.SetActive(false);
                    }
                }
            }
            else
            {
                wordUI.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Sent only through mainMenu before gain has run. rank is this player's place after the shared
    /// sort. letterNum, bodyscale minus one, is left out in game mode.
    /// </summary>
    void reportExit() {
        DataReport report = DataReport.Instance("exitGame");
        Characters.Sort((Character a, Character b) =>
            {
                return (int)((b.dieTime - a.dieTime) * 100 + (b.kill - a.kill) * 10 + a.showName.CompareTo(b.showName));
            }
        );
        int rank = Characters.IndexOf(this) + 1;
        report.extend()["playMode"] = PassParameter.playMode;
        report.extend()["map"] = PlayerPrefs.GetInt("map");
        report.extend()["pet"] = PetNameMap()[PassParameter.playerSkin];
        report.extend()["rank"] = rank;
        report.extend()["time"] = Time.time - beginTime;
        report.extend()["kill"] = kill;
        if (false == PassParameter.playMode.Equals("game")){
            report.extend()["letterNum"] = bodyscale-1;
        }
        report.Send(global.instance);        
    }
    /// <summary>
    /// Adds 10 to both exp and coin and reports the gold before and after. Each new total goes to
    /// the server in its own request, and replies are only logged.
    /// </summary>
    void miniGain() {
        HUDTextInfo go = new HUDTextInfo(this.transform, "+ 10金币") { Color = Color.green, Size = 50, Speed = 10, VerticalPositionOffset = 1.5f, Side = bl_Guidance.Up, FadeSpeed = 300, VerticalFactorScale = 10f };
        bl_UHTUtils.GetHUDText.NewText(go);
        int gain = 10;
        DataReport report = DataReport.Instance("gain_gold");
        report.extend()["reason"] = "playGame";
        report.extend()["preGold"] = coin;
        report.extend()["gainGold"] = gain;
        report.extend()["Gold"] = coin+ gain;
        report.Send(global.instance);
        exp += gain;
        coin += gain;
        string url = "http://game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=modify_exp&id="+PassParameter.playerId+"&exp="+exp.ToString();
        global.instance.WaiteForWWW(url, (www) => {
            Debug.Log(www.text);
        });
        url = "http://game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=modify_gold&id=" + PassParameter.playerId + "&gold=" + coin.ToString();
        global.instance.WaiteForWWW(url, (www) => {
            Debug.Log(www.text);
        });
    }
    void gain() {
        complete = true;
        // Integer division adds 5 per full 10 seconds: 47 seconds gives 47/10 = 4, times 5 = 20.
        // Ranks 1, 2 and 3 then add 50, 30 and 10, so first place after 47 seconds gets 70.
        int gain = (int)(Time.time - beginTime) / 10 * 5;
        Characters.Sort((Character a, Character b) =>
            {
                return (int)((b.dieTime - a.dieTime) * 100 + (b.kill - a.kill) * 10 + a.showName.CompareTo(b.showName));
            }
        );

        int rank = Characters.IndexOf(this) + 1;
        if (rank == 1) gain += 50;
        else if (rank == 2) gain += 30;
        else if (rank == 3) gain += 10;
        // The on-screen figure adds (bodyscale-1)*10 to gain. The report and the exp and coin
        // totals use gain alone.
        GameObject.Find("nGold").GetComponent<TextMeshProUGUI>().SetText("+ " + (gain+(bodyscale-1)*10).ToString());
        DataReport report = DataReport.Instance("gain_gold");
        report.extend()["reason"] = "playGame";
        report.extend()["preGold"] = coin;
        report.extend()["gainGold"] = gain;
        report.extend()["Gold"] = coin+ gain;
        report.Send(global.instance);
        exp += gain;
        coin += gain;
        // The server receives the new totals, not the increment.
        string url = "http://game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=modify_exp&id="+PassParameter.playerId+"&exp="+exp.ToString();
        Debug.Log(url);
        global.instance.WaiteForWWW(url, (www) => {
            Debug.Log(www.text);
        });
        url = "http://game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=modify_gold&id=" + PassParameter.playerId + "&gold=" + coin.ToString();
        global.instance.WaiteForWWW(url, (www) => {
            Debug.Log(www.text);
        });
        report = DataReport.Instance("completeGame");
        report.extend()["playMode"] = PassParameter.playMode;
        report.extend()["map"] = PlayerPrefs.GetInt("map");
        report.extend()["pet"] = PetNameMap()[PassParameter.playerSkin];
        report.extend()["rank"] = rank;
        report.extend()["time"] = Time.time - beginTime;
        report.extend()["kill"] = kill;
        if (false == PassParameter.playMode.Equals("game")){
            report.extend()["letterNum"] = bodyscale-1;
        }
        report.extend()["exp"] = gain;
        report.extend()["gold"] = gain;
        report.Send(global.instance);
        global.instance.WaitForSeconds(5, replay);
    }
    /// <summary>
    /// Repeats the name and portrait setup that Start runs at the end of the first frame.
    /// </summary>
    private void ShowCharacterInfo(){
        
            string names =PlayerPrefs.GetString("names");
            string[] nameList =names.Split('，');
            string heads =PlayerPrefs.GetString("heads");
            string[] headNames =heads.Split('，');
            
            int nameIndex=0;
            for (int index = 0; index < global.instance.spawnNum + 1; index++)
            {
                NPC npc = Characters[index] as NPC;
                if (npc != null)
                {
                    nameIndex++;
                    Sprite sprite = Resources.Load<Sprite>("wx_head/"+headNames[nameIndex]);
                    spriteMap[npc] = sprite;
                    npc.SetShowName(nameList[nameIndex]);
                }
                else
                {
                    WaiteForWWW(string.Format("http://game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=get_player_info&id={0}", PassParameter.playerId), (www) => {
                        string[] strings = www.text.Split(',');
                        showName = WWW.UnEscapeURL(strings[0]);
                        CoroutineEx.DownLoadSprite(this, WWW.UnEscapeURL(strings[1]), (sprite) =>
                            {
                                spriteMap[this] = sprite;
                            }
                        );

                        if (false == PassParameter.playMode.Equals("game"))
                        {
                            global.instance.started = true;
                        }
                    });
                }
            }
        
    }
    /// <summary>
    /// Marks the player dead at once and sets the layer of this object and its children to 0. After
    /// onWin it stops there, so gain does not run twice. Otherwise the end screen, rank, kills and
    /// gain follow half a second later.
    /// </summary>
    public override void ondie()
    {
        alive = false;
        AllChildren(this.transform, tr =>
          {
              tr.gameObject.layer = 0;
          });
        if (wined == true)
        {
            return;
        }
        WaitForSeconds(0.5f, () => {

            base.ondie();
            gameOverUI.SetActive(true);
            SendMessage("OnMsg", "end", SendMessageOptions.DontRequireReceiver);
            Characters.Sort((Character a, Character b) =>
                {
                    return (int)((b.dieTime - a.dieTime) * 100 + (b.kill - a.kill) * 10 + a.showName.CompareTo(b.showName));
                }
            );
            
            GameObject.Find("nRank").GetComponent<TextMeshProUGUI>().SetText((Characters.IndexOf(this) + 1).ToString());
            GameObject.Find("nKill").GetComponent<TextMeshProUGUI>().SetText(kill.ToString());
            GameObject.Find("crown").SetActive(false);
            gain();
        });

    }
    /// <summary>
    /// Reached from Update when this player is the last one alive. Rank 1 is written directly,
    /// while gain still ranks through the shared sort. The object is deactivated after gain has
    /// queued replay on global.instance.
    /// </summary>
    public void onWin()
    {
        wined = true;
        gameOverUI.SetActive(true);
        SendMessage("OnMsg", "win", SendMessageOptions.DontRequireReceiver);
        GameObject.Find("nRank").GetComponent<TextMeshProUGUI>().SetText("1");
        GameObject.Find("nKill").GetComponent<TextMeshProUGUI>().SetText(kill.ToString());
        GameObject.Find("record2").GetComponent<Text>().text = "胜利";        
        gain();
        this.gameObject.SetActive(false);        
    }
    void gameOver()
    {
    }

    /// <summary>
    /// Records the first word as learned by saving 1 under its lower-case text in PlayerPrefs.
    /// </summary>
    public override void OnCompleteWord()
    {
        checkedTag.SetActive(true);
        string wordText = words[0].ToLower();
        PlayerPrefs.SetInt(wordText, 1);
    }
    /// <summary>
    /// Notifies word slot i. One second later it plays the audio on the scene object named after
    /// that word in lower case.
    /// </summary>
    public override void OnCompleteWord(int i)
    {
        wordsUI.transform.GetChild(i).SendMessage("OnMsg", "completeWord",
        SendMessageOptions.DontRequireReceiver);
        WaitForSeconds(1, () => { GameObject.Find(words[i].ToLower()).GetComponent<AudioSource>().Play(); });
    }
    public GameObject gameOverUI;
    public GameObject checkedTag;

    public void replay()
    {
        DataReport.Instance("replay_click").Send(global.instance);
        clear();
        SceneManager.LoadScene("figure");
    }
    public void clear()
    {
        foreach (Action action in global.instance.clears.Values)
        {
            action.Invoke();
        }
    }
    /// <summary>
    /// The exit report is sent only when the round ended without gain running. Every clear action
    /// runs before the scene loads.
    /// </summary>
    public void mainMenu()
    {
        if (!complete)
        {
            reportExit();
        }
        clear();
        SceneManager.LoadScene("preStart");
    }
    /// <summary>
    /// The anchor of the virtual stick, moved to wherever a finger touches down.
    /// </summary>
    Vector2 ctlPos = new Vector2(0, 0);
    /// <summary>
    /// Moves of 1 or less are ignored. The direction points from the anchor to the finger. Beyond
    /// 100 units, the anchor is pulled along that line to stay 100 behind. With the anchor at (0,0)
    /// and the finger at (300,0), the direction is (1,0) and the anchor moves to (200,0).
    /// </summary>
    void OnDrag(DragGesture gesture)
    {
        if (gesture.DeltaMove.magnitude > 1)
        {
            Vector2 mouseDir = gesture.Position - ctlPos;
            targetDirection = mouseDir.normalized;
            float maxRad = 100;
            if (mouseDir.magnitude > maxRad)
            {
                ctlPos = gesture.Position - targetDirection * maxRad;
            }
        }
    }
    void OnFingerDown(FingerDownEvent e)
    {
        ctlPos = e.Position;
    }
    public override void Enlarge()
    {
        base.Enlarge();
        miniGain();
    }
    /// <summary>
    /// Outside game mode each kill also earns the 10-point bonus from miniGain.
    /// </summary>
    public override void onKill(Character dead)
    {
        base.onKill(dead);
        if (false == PassParameter.playMode.Equals("game")){
            miniGain();
        }
    }


}
