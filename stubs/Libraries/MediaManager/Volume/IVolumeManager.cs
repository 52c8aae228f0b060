// Stand-in for the MediaManager package: the player's volume. No sound is made here.
namespace MediaManager.Volume
{
    public interface IVolumeManager
    {
    }

    internal class VolumeManager : IVolumeManager
    {
    }
}
