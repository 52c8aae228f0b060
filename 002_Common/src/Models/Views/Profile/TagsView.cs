/*
 * Lays out a member's tags as wrapping buttons and shows at most the first twelve, adding a "more"
 * button that reveals the rest. Each tag button passes its own tag to the callback. A tag is
 * highlighted as shared only on someone else's profile, when my is false and the tag's Intersects
 * is set.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.Views.Profile
{
    public class TagsView : FlexLayout
    {
        /// <summary>
        /// Tags past this count are built but stay hidden until "more" is tapped.
        /// </summary>
        const int Limit = 12;

        public TagsView(
            MemberItem item,
            bool my,
            Action<MemberTagListItem> callback)
        {
            Reports.Assert(item != null, typeof(TagsView), nameof(TagsView), "item == null");

            if (item == null)
            {
                return;
            }

            // An empty tag list leaves the layout with no children and its default direction and
            // wrap.
            if (!item.Tags.Any())
            {
                return;
            }

            Direction = FlexDirection.Row;
            Wrap = FlexWrap.Wrap;

            int count = 0;

            foreach (MemberTagListItem model in item.Tags)
            {
                if (model != null)
                {
                    MemberTagListItem sub1 = model;

                    View element = AppButton.Tag(
                    model.Name,
                    model.CategorySlug,
                    !my && model.Intersects, (sender, args) =>
                    {
                        callback?.Invoke(sub1);
                    });

                    // Null entries are skipped and not counted, so the visible tags are the first
                    // twelve non-null ones.
                    element.IsVisible = (count += 1) <= Limit;

                    Children.Add(element);
                }
            }

            // This compares the raw count, which includes any null entries.
            if (item.Tags.Count <= Limit)
            {
                return;
            }
            
            Button more = AppButton.Simple(Translation.T("Daugiau"), (sender, args) =>
            {
                if (sender is Button button)
                {
                    // The tap removes the "more" button itself, then makes every remaining child
                    // visible.
                    int index = Children.IndexOf(button);
                    if (Children[index] is Button element)
                    {
                        Children.Remove(element);
                        foreach (View view in Children)
                        {
                            view.IsVisible = true;
                        }
                    }
                }
            });
            more.Padding = new Thickness(0, 5);
            more.HeightRequest = ScaleHelper.Scaled(30);

            Children.Add(more);
        }
    }
}
