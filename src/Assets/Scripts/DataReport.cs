/*
 * Builds a JSON event record holding an upload time, an event id and an optional "extend" object,
 * and sends it as a GET request through CoroutineEx.WaiteForWWW, logging both the request and the
 * reply. Instance hands out one shared record that is reset whenever a non-empty event id is
 * given. DataReportBehaviour sends either that shared record or a new one when its action fires.
 */
using UnityEngine;
using LitJson;
using System;
public class DataReport {
    public JsonData jsonData = new JsonData();
    /// <summary>
    /// Created with an empty id, so its eventid stays empty until Instance is called with a
    /// non-empty one.
    /// </summary>
    static private DataReport _instance = new DataReport(string.Empty);
    public DataReport(string eventid) {
        jsonData["upload_time"] = DateTime.Now.ToString();
        jsonData["eventid"] = eventid;
    }
    /// <summary>
    /// Creates the nested object on first use and returns that same object, so fields added to it
    /// go out with the next Send.
    /// </summary>
    public JsonData extend() {
        if (!jsonData.ContainsKey("extend")) {
            jsonData["extend"] = new JsonData();
        }
        return jsonData["extend"];
    }
    public CoroutineEx.Context Send(MonoBehaviour m) {
        // Wrapped in brackets so the server receives a one-element JSON array.
        string json = "[" + jsonData.ToJson() + "]";

        string url = "https://data.example/report_server/game/index.php?m=log&a=data_upload&id=" + PassParameter.playerId + "&bigdata=" + WWW.EscapeURL(json);
        Debug.Log(WWW.UnEscapeURL(url));
        return CoroutineEx.WaiteForWWW(m, url, www =>
        {
            Debug.Log(WWW.UnEscapeURL(www.text));
        });
    }
    static public DataReport Instance(string eventid=""){
      if(!eventid.Equals(string.Empty)){
        _instance.jsonData["upload_time"] = DateTime.Now.ToString();
        _instance.jsonData["eventid"] = eventid;
        // Dropping extend keeps fields from an earlier event from being sent with the new one.
        if(_instance.jsonData.ContainsKey("extend"))
            _instance.jsonData.Remove("extend");
      }
      
      return _instance;
    }
}
public class DataReportBehaviour : ActionBase {
  public string eventid;
  public bool use_instance=true;
  public void Send(){
    // With an empty eventid the shared record is sent unchanged, including its last id and any
    // extend fields.
    if(use_instance)
      DataReport.Instance(eventid).Send(this);
    else
      new DataReport(eventid).Send(this);
  }
  public override void OnMsg(string msg){
    if(canDoAction(msg)) {
      Send();
      // Send only starts the request, so FinishMsg goes out without waiting for the reply.
      base.SendMessage("OnMsg", FinishMsg, SendMessageOptions.DontRequireReceiver);
    }
  }
}
