// Stand-in for the iOS Haptic Feedback plugin: a device without haptics (a feedback does nothing).

public class iOSHapticFeedback
{
    public enum iOSFeedbackType
    {
        SelectionChange
    }

    private static readonly iOSHapticFeedback instance = new iOSHapticFeedback();

    public static iOSHapticFeedback Instance
    {
        get { return instance; }
    }

    public void Trigger(iOSFeedbackType feedbackType)
    {
    }
}
