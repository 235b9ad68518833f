using UnityEngine;

// An action reacts to the "OnMsg" message that names its BeginAction, does its work, then sends its
// FinishMsg to its own object so that the next action can begin.
public class ActionBase : MonoBehaviour
{
    public string BeginAction;
    public string FinishMsg;

    public virtual void OnMsg(string msg)
    {
    }

    protected bool canDoAction(string msg)
    {
        return msg == BeginAction;
    }
}
