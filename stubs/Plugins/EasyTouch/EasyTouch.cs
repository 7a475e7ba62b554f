// Stand-in for the EasyTouch plugin: EasyTouch's static touch events, raised from the host's typed input
// (one finger, index 0, in screen pixels).
using UnityEngine;

public static class EasyTouch
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);

    private static bool down;
    private static bool swiped;
    private static Vector2 last;

    static EasyTouch()
    {
        Engine.OnReset += Reset;
    }

    public static event TouchStartHandler On_TouchStart;
    public static event SwipeHandler On_Swipe;
    public static event TouchUpHandler On_TouchUp;
    public static event SwipeEndHandler On_SwipeEnd;

    // Extra for the host: the finger goes down at (x, y).
    public static void Touch(float x, float y)
    {
        down = true;
        swiped = false;
        last = new Vector2(x, y);
        if (On_TouchStart != null)
        {
            On_TouchStart(Finger());
        }
    }

    // Extra for the host: the finger that is down moves to (x, y).
    public static void Drag(float x, float y)
    {
        if (!down)
        {
            return;
        }
        swiped = true;
        last = new Vector2(x, y);
        if (On_Swipe != null)
        {
            On_Swipe(Finger());
        }
    }

    // Extra for the host: the finger goes up where it is.
    public static void Release()
    {
        if (!down)
        {
            return;
        }
        down = false;
        if (On_TouchUp != null)
        {
            On_TouchUp(Finger());
        }
        if (swiped && On_SwipeEnd != null)
        {
            On_SwipeEnd(Finger());
        }
    }

    private static Gesture Finger()
    {
        return new Gesture { fingerIndex = 0, position = last };
    }

    private static void Reset()
    {
        down = false;
        swiped = false;
        On_TouchStart = null;
        On_Swipe = null;
        On_TouchUp = null;
        On_SwipeEnd = null;
    }
}
