// Stand-in for the EasyTouch plugin: EasyTouch's static touch events, raised from the host's typed input
// (each finger by its index, in screen pixels; several fingers at once).
using System.Collections.Generic;
using UnityEngine;

public static class EasyTouch
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);

    // The fingers that are down: where each is, and whether it has moved since it went down.
    private static readonly Dictionary<int, (Vector2 position, bool swiped)> fingers = new Dictionary<int, (Vector2, bool)>();

    static EasyTouch()
    {
        Engine.OnReset += Reset;
    }

    public static event TouchStartHandler On_TouchStart;
    public static event SwipeHandler On_Swipe;
    public static event TouchUpHandler On_TouchUp;
    public static event SwipeEndHandler On_SwipeEnd;

    // Extra for the host: the finger goes down at (x, y).
    public static void Touch(int finger, float x, float y)
    {
        fingers[finger] = (new Vector2(x, y), false);
        if (On_TouchStart != null)
        {
            On_TouchStart(Finger(finger));
        }
    }

    // Extra for the host: the finger, if down, moves to (x, y).
    public static void Drag(int finger, float x, float y)
    {
        if (!fingers.ContainsKey(finger))
        {
            return;
        }
        fingers[finger] = (new Vector2(x, y), true);
        if (On_Swipe != null)
        {
            On_Swipe(Finger(finger));
        }
    }

    // Extra for the host: the finger, if down, goes up where it is.
    public static void Release(int finger)
    {
        if (!fingers.ContainsKey(finger))
        {
            return;
        }
        Gesture gesture = Finger(finger);
        bool swiped = fingers[finger].swiped;
        fingers.Remove(finger);
        if (On_TouchUp != null)
        {
            On_TouchUp(gesture);
        }
        if (swiped && On_SwipeEnd != null)
        {
            On_SwipeEnd(gesture);
        }
    }

    private static Gesture Finger(int finger)
    {
        return new Gesture { fingerIndex = finger, position = fingers[finger].position };
    }

    private static void Reset()
    {
        fingers.Clear();
        On_TouchStart = null;
        On_Swipe = null;
        On_TouchUp = null;
        On_SwipeEnd = null;
    }
}
