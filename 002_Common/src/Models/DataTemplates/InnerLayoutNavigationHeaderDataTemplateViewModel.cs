using Common.DataModels;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public partial class InnerLayoutNavigationHeaderDataTemplateViewModel : BaseDataTemplateViewModel
    {
        /// <summary>
        /// Makes the padding 10 on the left and top and 5 on the right and bottom.
        /// </summary>
        public const int PaddingValue = 5;

        private readonly Label _title;

        /// <summary>
        /// Group title above the menu items, on the menu's own background.
        /// </summary>
        public InnerLayoutNavigationHeaderDataTemplateViewModel() : base(StyleKit.NavigationBackgroundColor)
        {
            _title = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = StyleKit.NavigationTextColor,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Thickness takes left, top, right, bottom, so this gives 10, 10, 5, 5.
            Padding = new Thickness(PaddingValue * 2, PaddingValue * 2, PaddingValue, PaddingValue);
            Children.Add(_title);
        }

        /// <summary>
        /// Sets the title directly from the item instead of through a binding.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // For any other context type the method returns before the base handler, so
            // base.OnBindingContextChanged runs only for GroupedNavigationListItem.
            if (!(BindingContext is GroupedNavigationListItem item))
                return;

            _title.Text = item.Title;

            base.OnBindingContextChanged();
        }
    }
}
