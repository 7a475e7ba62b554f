// Stand-in for GoogleARCore: SessionStatus.
namespace GoogleARCore
{
    public enum SessionStatus
    {
        None,
        Initializing,
        Tracking,
        LostTracking,
        NotTracking,
        FatalError,
        ErrorPermissionNotGranted
    }
}
