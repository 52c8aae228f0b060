/*
 * A scroll view subclass that adds no behaviour.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class CustomScrollView : ScrollView
    {
        public CustomScrollView()
        {
        }
    }
}
