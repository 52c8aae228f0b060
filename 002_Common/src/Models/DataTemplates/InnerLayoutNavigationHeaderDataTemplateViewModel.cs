using Common.DataModels;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public partial class InnerLayoutNavigationHeaderDataTemplateViewModel : BaseDataTemplateViewModel
    {
        public const int PaddingValue = 5;

        private readonly Label _title;

        protected override void OnBindingContextChanged()
        {
            // Anything other than a GroupedNavigationListItem returns early, and
            // base.OnBindingContextChanged is then skipped as well.
            if (!(BindingContext is GroupedNavigationListItem item))
                return;

            _title.Text = item.Title;

            base.OnBindingContextChanged();
        }
    }
}
