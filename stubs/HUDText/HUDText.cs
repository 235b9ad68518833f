// Replacement for the HUD Text asset (not its code): texts that follow an object on screen. Each text is
// kept on a GameObject of its own; drawing it is the renderer's, which is not rebuilt.
using UnityEngine;

public enum bl_Guidance { Up, Down, Left, Right }

public class HUDTextInfo
{
    public Transform CacheTransform;
    public string Text;
    public Color Color = Color.white;
    public int Size;
    public float Speed, VerticalAceleration, VerticalFactorScale, VerticalPositionOffset, AnimationSpeed, ExtraDelayTime, FadeSpeed;
    public bl_Guidance Side;

    public HUDTextInfo(Transform transform, string text)
    {
        CacheTransform = transform;
        Text = text;
    }
}

public class bl_Text : MonoBehaviour
{
    public string m_text;
    public Transform target;
}

public class bl_HUDText
{
    public GameObject NewText(HUDTextInfo info)
    {
        var go = new GameObject("HUDText");
        bl_Text text = go.AddComponent<bl_Text>();
        text.m_text = info.Text;
        text.target = info.CacheTransform;
        return go;
    }
}

public static class bl_UHTUtils
{
    public static readonly bl_HUDText GetHUDText = new bl_HUDText();
}
