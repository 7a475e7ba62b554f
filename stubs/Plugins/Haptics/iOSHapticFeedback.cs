// Stand-in for the iOS Haptic Feedback plugin: records each feedback triggered.
using System.Collections.Generic;
using UnityEngine;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType
    {
        SelectionChange
    }

    private static readonly iOSHapticFeedback instance = new iOSHapticFeedback();

    // Extra for tests: the feedbacks triggered.
    public static readonly List<iOSFeedbackType> Triggered = new List<iOSFeedbackType>();

    static iOSHapticFeedback()
    {
        Engine.OnReset += Triggered.Clear;
    }

    public static iOSHapticFeedback Instance
    {
        get { return instance; }
    }

    public void Trigger(iOSFeedbackType feedbackType)
    {
        Triggered.Add(feedbackType);
    }
}
