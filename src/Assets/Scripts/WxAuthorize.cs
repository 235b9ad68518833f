/*
 * Links the player's account to a social login. Start shows the cached avatar, then setUI fetches
 * the name, avatar and link status, and hides this panel if the account is already linked.
 * Authorize re-checks that status before asking the SDK to log in. The auth callback passes the
 * result to HandleWxReturn, which either binds the login to the current id or switches to the
 * account the server already has.
 */
using LitJson;
using System.Collections;
using UnityEngine;
using cn.sharesdk.unity3d;
using System;
using UnityEngine.UI;
using System.IO;

public class WxAuthorize : MonoBehaviourEx
{
    public ShareSDK ssdk;
    public Image image;
    public InputField userNameUI;
    string show = string.Empty;
    // Use this for initialization
    void Start()
    {
        ssdk.authHandler = OnAuthResultHandler;              
        //从本地读取
        string picturePath = Application.persistentDataPath + "/picture.jpg";
        // LoadImage resizes the texture to the stored image, so the 128x128 starting size is
        // replaced.
        if (File.Exists(picturePath))
        {
            byte[] bytes = File.ReadAllBytes(picturePath);
            Texture2D texture2D = new Texture2D(128, 128);
            texture2D.LoadImage(bytes);
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            image.sprite = sprite;
        }
        setUI();
    }
    void setUI()
    {
        //从网络读取
        WaiteForWWW("http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=get_player_info&id=" + PassParameter.playerId, (www) =>
        {
            Debug.Log(www.text);
            // The server replies with comma-separated fields: field 0 is the escaped name, field 1
            // the escaped avatar URL, and field 2 is non-empty once a login is linked.
            string[] data = www.text.Split(',');
            userNameUI.text = WWW.UnEscapeURL(data[0]);
            CoroutineEx.DownLoadSprite(this, WWW.UnEscapeURL(data[1]), (sprite) =>
            {
                image.sprite = sprite;
                if (!data[2].Equals(string.Empty))
                {
                    gameObject.SetActive(false);
                }
            });
        });
    }
    public void Authorize()
    {
        DataReport.Instance("wx_click").Send(this);
        WaiteForWWW("http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=get_player_info&id=" + PassParameter.playerId, (www) =>
        {
            string[] data = www.text.Split(',');
            // Login is only requested while no link exists.
            if (data[2].Equals(string.Empty))
            {
                ssdk.Authorize(PlatformType.WeChat);
            }
        });
    }

    void test()
    {
        string str = WWW.UnEscapeURL("%7b%22country%22%3a%22AL%22%2c+%22refresh_token%22%3a%22REFRESH_TOKEN_PLACEHOLDER%22%2c+%22province%22%3a%22%22%2c+%22gender%22%3a%220%22%2c+%22icon%22%3a%22http%3a%2f%2favatar.example%2fhead%2f132%22%2c+%22unionid%22%3a%22UNIONID_PLACEHOLDER%22%2c+%22openid%22%3a%22OPENID_PLACEHOLDER%22%2c+%22nickname%22%3a%22TestUser%22%2c+%22userID%22%3a%22OPENID_PLACEHOLDER%22%2c+%22city%22%3a%22%22%2c+%22expiresTime%22%3a1542182369268%2c+%22expiresIn%22%3a7200%2c+%22token%22%3a%22ACCESS_TOKEN_PLACEHOLDER%22%7d");
        print(str);
        HandleWxReturn(str);
    }
    /// <summary>
    /// If the server knows no user for this login, the current id is bound to it along with the
    /// avatar. Otherwise the stored id is replaced with the server's id and the skin is reset to 0.
    /// In both cases the login nickname is sent before the UI refreshes.
    /// </summary>
    void HandleWxReturn(string strJson)
    {
        JsonData jsonData = JsonMapper.ToObject(strJson);
        string headUrl = WWW.EscapeURL(WWW.EscapeURL(jsonData["icon"].ToString()));
        WaiteForWWW("http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=get_id_from_wx&wxid=" + jsonData["unionid"], (www) =>
       {
           if (www.text.Equals("no user"))
           {
               print(www.text);
               string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=bind_wx&id=" + PassParameter.playerId + "&wxid=" + jsonData["unionid"] + "&wxhead=" + headUrl;
               setUserName.setWxNickname(this, jsonData["nickname"].ToString()).WaiteForWWW(this, url, (www2) =>
               {
                   setUI();
                   Camera.main.SendMessage("SetUI");
               });
           }
           else
           {
               PlayerPrefs.SetString("playerId", www.text);
               //新玩家获取皮肤清0
               PlayerPrefs.SetInt("playerSkin", 0);
               PassParameter.playerId = PlayerPrefs.GetString("playerId");

               setUserName.setWxNickname(this, jsonData["nickname"].ToString()).Then(() =>
               {
                   setUI();
                   Camera.main.SendMessage("SetUI");
               });
           }
           // Reported for every server reply, on both branches.
           DataReport.Instance("wx_success").Send(this);
       });
    }
    void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        print("OnAuthResultHandler !");
        if (state == ResponseState.Success)
        {
            // A successful result with no entries is only logged.
            if (result != null && result.Count > 0)
            {
                string strJson = MiniJSON.jsonEncode(result);
                HandleWxReturn(strJson);
                print("authorize success !" + "Platform :" + type);
            }
            else
								print("authorize success !" + "Platform :" + type);
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.border = new RectOffset(10, 10, 10, 10);
        style.fontSize = 20;       //当然，这是字体大小
        style.fontStyle = FontStyle.BoldAndItalic;
        GUI.Label(new Rect(30, 10, 1000,2000), show, style);
    }
}
