// Stand-in for the Xamarin.CommunityToolkit package: its start-up call. Nothing here needs
// starting.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
