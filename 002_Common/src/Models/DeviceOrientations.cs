/*
 * Two orientations numbered implicitly, Landscape zero and Portrait one, as returned by
 * IApplicationInfo.
 */
namespace Common.Models
{
    public enum DeviceOrientations
    {
        Landscape,
        Portrait
    }
}
