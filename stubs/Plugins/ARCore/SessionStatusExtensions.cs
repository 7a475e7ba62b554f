// Stand-in for GoogleARCore: SessionStatusExtensions (IsError).
namespace GoogleARCore
{
    public static class SessionStatusExtensions
    {
        public static bool IsError(this SessionStatus status)
        {
            return status >= SessionStatus.FatalError;
        }
    }
}
