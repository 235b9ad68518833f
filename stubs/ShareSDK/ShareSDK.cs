// Stand-in for the ShareSDK sign-in service (not its code): no service is reached. Authorize answers
// through authHandler with the account that the host signed in, or with Fail when none is signed in.
using System.Collections;
using System.Text.Json;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChat = 22 }
    public enum ResponseState { Begin, Success, Fail, Cancel }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void AuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result);
        public AuthResultHandler authHandler;
        // The account signed in on this device (nickname, unionid, icon), set by the host; null when none is.
        public Hashtable signedIn;
        int requests;

        public int Authorize(PlatformType type)
        {
            int reqID = ++requests;
            if (signedIn == null)
                authHandler(reqID, ResponseState.Fail, type, new Hashtable { { "stack", string.Empty }, { "msg", "no account signed in" } });
            else
                authHandler(reqID, ResponseState.Success, type, signedIn);
            return reqID;
        }
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json) => JsonSerializer.Serialize(json);
    }
}
