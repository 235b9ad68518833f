// Replacement for the FingerGestures plug-in (not its code): the gesture events that the host hands to a
// script's OnDrag and OnFingerDown messages.
using UnityEngine;

public class DragGesture
{
    public Vector2 Position { get; set; }
    public Vector2 DeltaMove { get; set; }
}

public class FingerDownEvent
{
    public Vector2 Position { get; set; }
}
