using System.Reflection;
using UnityEngine;

// Sets a property of PassParameter (or another class with a SetAttribute method) on this object, by name.
public class SetAttributeAction : ActionBase
{
    public enum SetType { STRING, INT, FLOAT }

    public string ClassName;
    public string Attributename;
    public BindingFlags[] flags;
    public SetType type;
    public string value;

    public override void OnMsg(string msg)
    {
        if (canDoAction(msg))
        {
            SendMessage("SetAttribute", this);
            SendMessage("OnMsg", FinishMsg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
