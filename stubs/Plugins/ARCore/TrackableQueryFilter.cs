// Stand-in for GoogleARCore: TrackableQueryFilter.
namespace GoogleARCore
{
    public enum TrackableQueryFilter
    {
        All,
        New
    }
}
