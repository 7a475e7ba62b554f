// Stand-in for GoogleARCore: SessionStatus.
namespace GoogleARCore
{
    public enum SessionStatus
    {
        Tracking,
        NotTracking,
        FatalError,
        ErrorPermissionNotGranted
    }
}
