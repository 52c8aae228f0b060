/*
 * One main page entry with a title and two icons, one for the normal state and one for the active
 * state, all set by the constructor.
 */
namespace Common.DataModels
{
    public class MainPageStructure
    {
        public MainPageStructure(string title, string icon, string iconActive)
        {
            Title = title;
            Icon = icon;
            IconActive = iconActive;
        }

        public string Title { get; set; }

        public string Icon { get; set; }

        public string IconActive { get; set; }
    }
}
