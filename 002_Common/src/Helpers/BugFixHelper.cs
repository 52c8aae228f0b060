/*
 * Extension methods that adjust Xamarin.Forms views at runtime. They change bottom margins, height
 * requests and focus, delay an item-source assignment and clear children. Most act only on iOS,
 * while BugFix43060 acts only on Android and BugFix43236 runs on every platform. The methods share
 * only the TopTabsHeight constant and each acts on the view it is given, so callers apply them one
 * view at a time.
 */
using Common.Models;
using Common.Models.Views;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Common.Helpers
{
     //Xamarin.Forms bugs
    public static class BugFixHelper 
    {
        /// <summary>
        /// Bottom margin in device-independent units that BugFix40527 adds on iOS.
        /// </summary>
        private const double TopTabsHeight = 48;
        
        public static void BugFix40527(this View view)
        {
            if(Device.RuntimePlatform != Device.iOS) 
                return;

            view.Margin = new Thickness(0, 0, 0, TopTabsHeight);
        }

        public static void BugFix41644(this CustomEditor view)
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;

            view.Unfocus();
        }
        
        public static void BugFix40804(this View view, Type page)
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;

            // Only these four newsfeed page types get the 50-unit bottom margin, and any other
            // page type returns with the view unchanged.
            var pages = new List<Type>
            {
                typeof(Pages.Newsfeed.DefaultPage),
                typeof(Pages.Newsfeed.TopPage),
                typeof(Pages.Newsfeed.ImportantPage),
                typeof(Pages.Newsfeed.MyPage)
            };

            if (!pages.Contains(page))
                return;

            view.Margin = new Thickness(0, 0, 0, 50);
        }

        public static void BugFix41584<T>(this CollectionView view, ObservableCollection<T> list)
        {
            // Off iOS the collection is assigned at once. On iOS the assignment is queued on the
            // main thread behind a 100 ms delay, so the method returns before ItemsSource changes.
            if (Device.RuntimePlatform != Device.iOS)
            {
                view.ItemsSource = list;

                return;
            }

            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await ExtendedTask.Delay(100);

                view.ItemsSource = list;

                await ExtendedTask.Delay(100);
            }, nameof(BugFix41584));
        }

        public static void BugFix44427(this CollectionView view)
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;

            view.Margin = new Thickness(0, 0, 0, 50);
        }

        public static StackLayout BugFix43236(this StackLayout view)
        {
            // Returns null for a missing or childless layout so callers can treat an empty stack
            // as absent, and otherwise returns the same instance.
            if (view == null || 0.Equals(view.Children.Count))
                return null;

            return view;
        }

        public static void BugFix43060(this StackLayout view)
        {
            if (Device.RuntimePlatform != Device.Android)
                return;

            if (view == null)
                return;

            // On each size change with a height of exactly 0, this sets a HeightRequest of 1. Once
            // the layout reports a non-zero height, the handler leaves it alone.
            view.SizeChanged += (sender, args) =>
            {
                if (!0d.Equals(view.Height)) 
                    return;
                
                view.HeightRequest = 1;
            };
        }

        public static void BugFix40307(this CollectionView view)
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;

            if (view == null) 
                return;
            
            view.HeightRequest = 3000;
        }
        
        public static void BugFix40345(this StackLayout view, bool hasNextPage)
        {
            if (Device.RuntimePlatform != Device.iOS)
                return;

            if (view == null)
                return;
            
            // hasNextPage is captured when the method is called. After a one-second delay on the
            // main thread, all children are cleared only if it was false.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await ExtendedTask.Delay(1000);
                if (!hasNextPage)
                {
                    view.Children.Clear();
                }
            }, nameof(BugFix40345));
        }
    }
}
