// Stand-in for the EasyTouch plugin: Gesture (one finger's touch, in screen pixels).
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public Vector2 position;

    public Vector2 NormalizedPosition()
    {
        return new Vector2(position.x / Screen.width, position.y / Screen.height);
    }
}
