/*
 * Chooses a row template for grouped member lists: an ad banner for items whose Type flag is true,
 * and a zero-height empty layout for every other item.
 */
using Common.DataModels;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class GroupedMemberListItemDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are created once per selector and reused for every row they match.
        /// </summary>
        private readonly DataTemplate _adBannerDataTemplate = new DataTemplate(() => new AdBannerView(AdBannerSizeType.Size300X280, AdBannerSourceType.Member));
        private readonly DataTemplate _emptyDataTemplate = new DataTemplate(() => new StackLayout { HeightRequest = 0 });


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Non-GroupedMemberListItem objects also fall through to the empty template.
            if (item is GroupedMemberListItem groupedItem && groupedItem.Type)
            {
                return _adBannerDataTemplate;
            }
            else
            {
                return _emptyDataTemplate;
            }
        }
    }
}
