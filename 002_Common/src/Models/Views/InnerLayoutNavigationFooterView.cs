/*
 * Builds the settings footer at the bottom of a navigation layout, stacked in this order: two VIP
 * privacy switches, a dark mode switch on platforms other than iOS, a language button and, when
 * the item is updatable, an update button. Each VIP switch flips the Enabled flag on its own
 * settings container and hands that container to the supplied callback. The other controls call
 * their callbacks directly. A null item leaves the footer empty.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Pages;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class InnerLayoutNavigationFooterView : StackLayout
    {
        public InnerLayoutNavigationFooterView(
            NavigationItem item,
            Action<GenericContainer<VipSettingsItem>> vipSettingsCallback,
            Action localeCallback,
            Action updateAppCallback
        )
        {
            // The assertion reports a null item, and the check below still returns, so the footer
            // stays empty with default padding.
            Reports.Assert(item != null, typeof(InnerLayoutNavigationFooterView),
                nameof(InnerLayoutNavigationFooterView), "item == null");

            if (item == null)
            {
                return;
            }

            Padding = new Thickness(10, 20);
            VerticalOptions = LayoutOptions.End;

            // The order of these calls fixes the vertical order of the children.
            _AddInvisibleBrowseVipSetting(item, vipSettingsCallback);
            _AddInvisibleOnlineStatusVipSetting(item, vipSettingsCallback);
            _AddDarkMode();
            _AddLocale(localeCallback);

            if (!item.Updatable)
            {
                return;
            }

            _AddUpdateApp(updateAppCallback);
        }

        private void _AddUpdateApp(Action callback)
        {
            // Android gets a 2-unit bottom margin under the update button; other platforms get
            // none.
            var bottomMargin = 0;

            if (Device.RuntimePlatform == Device.Android)
            {
                bottomMargin = 2;
            }

            var button = AppButton.Danger(Translation.T("Atnaujink programėlę!"), (sender, args) => callback?.Invoke(),
                null, FontAttributes.None, "ButtonDanger", GetType(), "Atnaujink programėlę!");
            button.Margin = new Thickness(0, 20, 3, bottomMargin);

            Children.Add(button);
        }

        private void _AddDarkMode()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return;
            }

            var layout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0)
            };

            AppForm.Switcher(layout, Translation.T("Įjungti tamsų režimą"), PropertyStorage.IsDarkModeEnabled, async (sender, args) =>
            {
                // The mode is toggled first and the main page is then shown again with MenuPage;
                // the switch's starting state is read from PropertyStorage only when the footer is
                // built.
                DarkModeModel.Toggle();
                await App.Instance.DisplayMainPage(typeof(MenuPage));
            });

            Children.Add(layout);
        }

        private void _AddInvisibleBrowseVipSetting(
            NavigationItem item,
            Action<GenericContainer<VipSettingsItem>> callback
        )
        {
            // The preloader is only a placeholder: _Switcher clears it at once and passes this
            // same layout to AppForm.Switcher, so the switch keeps this position among the footer
            // children.
            var layout = new StackLayout
            {
                Children = {new PreloaderLayoutView()}
            };

            Children.Add(layout);

            // This container holds both the switch's starting state and its toggled state, and it
            // is the object sent back through the callback.
            var container = new GenericContainer<VipSettingsItem>
            {
                User = item.User,
                Data = new VipSettingsItem
                {
                    Text = Translation.T("Nematomas naršymas"),
                    Type = VipSettingsType.InvisibleBrowse,
                    Action = "SetInvisibleBrowse",
                    Enabled = item.InvisibleBrowse
                }
            };

            _Switcher(layout, container, callback);
        }

        private void _AddInvisibleOnlineStatusVipSetting(
            NavigationItem item,
            Action<GenericContainer<VipSettingsItem>> callback
        )
        {
            var layout = new StackLayout
            {
                Children = {new PreloaderLayoutView()}
            };

            Children.Add(layout);

            var container = new GenericContainer<VipSettingsItem>
            {
                User = item.User,
                Data = new VipSettingsItem
                {
                    Text = Translation.T("Prisijungimo slėpimas"),
                    Type = VipSettingsType.InvisibleOnlineStatus,
                    Action = "SetInvisibleOnlineStatus",
                    Enabled = item.InvisibleOnlineStatus
                }
            };

            _Switcher(layout, container, callback);
        }

        private static void _Switcher(StackLayout layout, GenericContainer<VipSettingsItem> item, Action<GenericContainer<VipSettingsItem>> callback)
        {
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            Reports.Assert(item != null, typeof(InnerLayoutNavigationFooterView),
                "_Switcher", "item == null");

            // Without settings data, the layout is left empty once the preloader is removed.
            if (item?.Data == null)
            {
                return;
            }

            AppForm.Switcher(layout, item.Data.Text, item.Data.Enabled, (sender, args) =>
            {
                // Each tap flips Enabled on the shared container before the callback runs, so the
                // callback sees the new value; for example, starting from false, the first tap
                // sends true and the second sends false.
                item.Data.Enabled = !item.Data.Enabled;

                callback?.Invoke(item);
            });
        }

        private void _AddLocale(Action callback)
        {
            // The locale button ignores its argument and just calls the callback.
            var layout = AppButton.Locale(o => callback?.Invoke());
            layout.Margin = new Thickness(0, 20, 0, 0);

            Children.Add(layout);
        }
    }
}
