/*
 * Sends nickname changes to the server, either from a social login or typed into the input field.
 * Each reply asks the main camera to refresh its UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class setUserName : MonoBehaviour
{
    public InputField userNameUI;
    /// <summary>
    /// Returns the request context so callers can chain more steps. The nickname is kept locally
    /// whatever the server answers.
    /// </summary>
    public static CoroutineEx.Context setWxNickname(MonoBehaviour mb,string name)
    {
        string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=set_wx_name&id=" + PassParameter.playerId + "&name=" + WWW.EscapeURL(name);
        return CoroutineEx.WaiteForWWW(mb, url, (www) =>
        {
            Debug.Log(www.text);
            Camera.main.SendMessage("SetUI");
            PassParameter.playerNickName = name;
        });
    }
    // Use this for initialization
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
    }

    public void OnEndEdit()
    {
        DataReport.Instance("changeName").Send(this);
        string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=set_name&id=" + PassParameter.playerId + "&name=" + WWW.EscapeURL(userNameUI.text);
        // The server's reply must be one of these four keys, since the message is looked up by it.
        Dictionary<string, string> message = new Dictionary<string, string>()
        {
            { "success","改名成功"},
            { "nametoolong","用户昵称过长"},
            { "wrongname","不合法名字.只允许中文 英文 数字"},
            { "samename" ,"重名"},
        };
        CoroutineEx.WaiteForWWW(this, url, (www) =>
        {
            Debug.Log(www.text);
            Camera.main.SendMessage("SetUI");
            if(GameObject.Find("message") != null)
            {
                GameObject.Find("message").GetComponent<Text>().text = message[www.text];
                GameObject.Find("message").SendMessage("OnMsg", "begin");
            }
            if (www.text.Equals("success"))
            {
                PassParameter.playerNickName = userNameUI.text;
            }
            else
            {
                // Any reply other than success puts the last accepted nickname back.
                userNameUI.text = PassParameter.playerNickName;
            }
        });
    }
}
