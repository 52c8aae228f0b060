// Stand-in for the FFImageLoading package: where a loaded image came from.
namespace FFImageLoading.Work
{
    public enum LoadingResult
    {
        Internet,
        Stream,
        File,
    }
}
