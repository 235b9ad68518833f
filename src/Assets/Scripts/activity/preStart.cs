/*
 * Runs the start page. It reports check-in once per process, shows the cached avatar and nickname
 * on whichever of the two panel layouts exists, and makes sure a player id exists, creating a
 * guest account if needed. SetUI then fetches player info into both panels and reloads pet
 * ownership.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
public class preStart : MonoBehaviourEx
{
    /// <summary>
    /// Statics outlive scene reloads. preExp keeps the last shown exp so the bar animates from it,
    /// and checkIn sends its report only once.
    /// </summary>
    static int preExp = 0;
    static bool checkIn = false;
    // Use this for initialization
    void Start()
    {
        if (!checkIn)
        {
            checkIn = true;
            DataReport.Instance("checkIn").Send(this);
        }
        DataReport.Instance("startPage").Send(this);
        string picturePath = Application.persistentDataPath + "/picture.jpg";
        if (File.Exists(picturePath))
        {
            byte[] bytes = File.ReadAllBytes(picturePath);
            Texture2D texture2D = new Texture2D(128, 128);
            texture2D.LoadImage(bytes);
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            if (GameObject.Find("Panel_16_9") != null)
            {
                GameObject.Find("Panel_16_9").transform.GetChild(1).GetChild(2).GetComponent<Image>().sprite = sprite;
                GameObject.Find("Panel_16_9").transform.GetChild(1).GetChild(0).GetComponent<Text>().text = PassParameter.playerNickName;
            }
            if (GameObject.Find("Panel_4_3") != null)
            {
                GameObject.Find("Panel_4_3").transform.GetChild(1).GetChild(2).GetComponent<Image>().sprite = sprite;
                GameObject.Find("Panel_4_3").transform.GetChild(1).GetChild(0).GetComponent<Text>().text = PassParameter.playerNickName;
            }
        }


        if (!PlayerPrefs.HasKey("playerId"))
        {
            string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=create_guest_account";
            WaiteForWWW(url, (www) =>
            {
                // A reply that would change under URL escaping is not accepted as an id, so
                // nothing is stored.
                if (!WWW.EscapeURL(www.text).Equals(www.text))
                {
                    return;
                }
                PlayerPrefs.SetString("playerId", www.text);
                PassParameter.playerId = PlayerPrefs.GetString("playerId");
                Debug.Log(www.text);
                SetUI();
                GetComponent<billbord>().SetUI();
            });
        }
        else
        {
            PassParameter.playerId = PlayerPrefs.GetString("playerId");
            SetUI();
            GetComponent<billbord>().SetUI();
        }
    }

    /// <summary>
    /// Rebuilds ownership from scratch: every pet name present as a key in the server's JSON marks
    /// its slot as owned.
    /// </summary>
    void getPet()
    {
        string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=get_pet_info&id=" + PassParameter.playerId;
        WaiteForWWW(url, (www) =>
        {
            Player.clearAnimals();
            LitJson.JsonData reData = LitJson.JsonMapper.ToObject(WWW.UnEscapeURL(www.text));

            //获取换装相信那状态
            foreach (int i in Player.PetNameMap().Keys)
            {
                if (reData.ContainsKey(Player.PetNameMap()[i]))
                {
                    Player.GetAnimals()[i] = 1;
                }
                else
                {

                }
            }
            Debug.Log(WWW.UnEscapeURL(www.text));

        });
    }

    /// <summary>
    /// Uses reply fields 0 (escaped name), 1 (escaped avatar URL), 3 (exp) and 4 (coins). The level
    /// comes from exp, and getLevels gives the thresholds of that level and the next.
    /// </summary>
    void setuserRespectively(string text, GameObject panel)
    {
        if (panel != null)
        {
            string[] data = text.Split(',');
            panel.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = WWW.UnEscapeURL(data[0]);
            PlayerPrefs.SetString("playerNickName", WWW.UnEscapeURL(data[0]));
            PassParameter.playerNickName = WWW.UnEscapeURL(data[0]);
            panel.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = data[4];//金币
            Player.coin = int.Parse(data[4]);
            Player.exp = int.Parse(data[3]);
            int level = Player.GetLevel(Player.exp);
            int nextLevelExp = Player.getLevels()[level + 1];
            panel.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = data[3] + "/" + nextLevelExp;
            panel.transform.GetChild(1).GetChild(4).GetComponent<Text>().text = "LV." + (level + 1);

            //动画过渡
            panel.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Image>().fillAmount = (preExp - Player.getLevels()[level]) * 1f / (nextLevelExp - Player.getLevels()[level]);
            SetImageFillAmount setImageFillAmount = panel.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<SetImageFillAmount>();
            setImageFillAmount.amount = (Player.exp - Player.getLevels()[level]) * 1f / (nextLevelExp - Player.getLevels()[level]);
            setImageFillAmount.OnMsg(setImageFillAmount.BeginAction);
            preExp = Player.exp;
            CoroutineEx.DownLoadTexture(this, WWW.UnEscapeURL(data[1]), (texture2D) => {
                Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0, 0));
                panel.transform.GetChild(1).GetChild(2).GetComponent<Image>().sprite = sprite;

                //保存成文件
                string picturePath = Application.persistentDataPath + "/picture.jpg";
                // The bytes are PNG despite the .jpg name; LoadImage in Start reads either format.
                byte[] bytes = texture2D.EncodeToPNG();
                File.WriteAllBytes(picturePath,bytes);
            });

            Player.exp = int.Parse(data[3]);
        }
    }
    /// <summary>
    /// getPet starts at once, without waiting for the info reply.
    /// </summary>
    public void SetUI()
    {
        string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=get_player_info&id=" + PassParameter.playerId;
        WaiteForWWW(url, (www) =>
        {
            setuserRespectively(www.text, GameObject.Find("Panel_16_9"));
            setuserRespectively(www.text, GameObject.Find("Panel_4_3"));
        });
        getPet();
    }

    void Update()
    {


    }
}
