/*
 * Finds the CustomNavigationPage that is the element itself, its parent or its grandparent,
 * checked in that order; deeper ancestors are not searched, and a null element gives null.
 */
using Common.Pages;
using Xamarin.Forms;

namespace Common.Extensions
{
    public static class ElementExtensions
    {
        public static CustomNavigationPage AsNavigationPage(this Element element)
        {
            if (element is CustomNavigationPage navigation)
                return navigation;

            if (element is not null && element.Parent is CustomNavigationPage navigationParent)
                return navigationParent;

            if (element?.Parent is not null && element.Parent.Parent is CustomNavigationPage navigationGrandParent)
                return navigationGrandParent;

            return null;
        }
    }
}
