/*
 * Describes one menu entry with its title, links, badge and icon. The icon source is worked out on
 * each read: a bundled image named from IconId is preferred, and the remote Icon URL is the
 * fallback. Only BadgeValue raises a change notice, so a bound view refreshes just the badge.
 */
using Common.Helpers;
using Common.Models;
using Common.Services;
using System;
using Xamarin.Forms;

namespace Common.DataModels
{
    public class NavigationListItem : BindableBase
    {
        private BadgeValue _badgeValue;

        public string Icon { get; set; }
        public string IconId { get; set; }
        /// <summary>
        /// Reads PropertyStorage and the drawable manager on every get, so a dark mode switch is
        /// seen on the next read, but no change notice is raised for it.
        /// </summary>
        public string IconSource
        {
            get
            {
                var drawableManager = DependencyService.Get<IDrawableManager>();
                if (drawableManager != null) {
                    // For IconId "chat" this gives "menu_chat_white.png" in dark mode and
                    // "menu_chat.png" otherwise.
                    var icon = string.Format(PropertyStorage.IsDarkModeEnabled ? "menu_{0}_white.png" : "menu_{0}.png", IconId);
                    if (drawableManager.Exists(icon)) {
                        return icon;
                    } else {
                        // The name is not bundled, so Icon is passed through FixSchema with "http"
                        // and then turned into an absolute URL by Uri.
                        return new Uri(StringHelpers.FixSchema(Icon, "http")).ToString();
                    }
                } else {
                    // With no drawable manager registered, the remote URL is the only choice.
                    return new Uri(StringHelpers.FixSchema(Icon, "http")).ToString();
                }
            }
        }
        public string Title { get; set; }
        public string Url { get; set; }
        public string UrlApp { get; set; }
        public BadgeType BadgeType { get; set; }
        /// <summary>
        /// The setter raises PropertyChanged so badge counts bound in the view update when new
        /// values arrive.
        /// </summary>
        public BadgeValue BadgeValue {
            get => _badgeValue;
            set
            {
                _badgeValue = value;
                OnPropertyChanged("BadgeValue");
            }
        }
        public bool BackButtonVisible { get; set; }
        public bool Featured { get; set; }
    }
}
