/*
 * Searches a page tree for the page of an exact type. FindPage checks the page itself. For a
 * CustomNavigationPage it checks the current page and that page's tabs. For MainPage, a
 * TabbedPage, it checks the current page and all nested tabs, which _TraverseTabbedPage supplies.
 */
using System.Collections.Generic;
using Common.Pages;
using Xamarin.Forms;

namespace Common.Extensions
{
    public static class PageExtensions
    {
        /// <summary>
        /// Lazily walks the tabs depth first and yields a nested tabbed page's tabs before the
        /// nested page itself: tabs A, T(B, C), D come out as A, B, C, T, D.
        /// </summary>
        private static IEnumerable<Page> _TraverseTabbedPage(TabbedPage tabbedPage)
        {
            foreach (var tab in tabbedPage.Children)
            {
                if (tab is TabbedPage tab1)
                {
                    var nestedTab = _TraverseTabbedPage(tab1);
                    if (nestedTab is not null)
                    {
                        foreach (var t in nestedTab)
                        {
                            yield return t;
                        }
                    }
                }

                yield return tab;
            }
        }
        
        /// <summary>
        /// Matches by exact runtime type, so a page whose type is a subclass of T is not returned;
        /// a miss yields null.
        /// </summary>
        public static T FindPage<T>(this Page page) where T : class
        {
            var type = typeof(T);

            if (page is null)
                return null;

            if (page.GetType() == type)
                return page as T;

            if (page is CustomNavigationPage navigationPage)
            {
                var currentPage = navigationPage.CurrentPage;

                // A CustomNavigationPage with no current page ends the search with null.
                if (currentPage is null)
                    return null;

                if (currentPage.GetType() == type)
                    return navigationPage.CurrentPage as T;

                if (currentPage is TabbedPage tabbedPage)
                {
                    var nestedTab = _TraverseTabbedPage(tabbedPage);
                    if (nestedTab is null)
                        return null;
                    foreach (var t in nestedTab)
                    {
                        if (t is not null && t.GetType() == type)
                            return t as T;
                    }
                }
            }

            // MainPage's current page is checked first, then every tab at any depth, in the order
            // _TraverseTabbedPage yields them; the first match in that order wins.
            if (page is MainPage mainPage)
            {
                var currentPage = mainPage.CurrentPage;

                if (currentPage is null)
                    return null;

                if (currentPage.GetType() == type)
                    return mainPage.CurrentPage as T;

                var nestedTab = _TraverseTabbedPage(mainPage);
                if (nestedTab is null)
                    return null;
                
                foreach (var t in nestedTab)
                {
                    if (t is not null && t.GetType() == type)
                        return t as T;
                }

                if (currentPage is TabbedPage tabbedPage)
                {
                    var nestedTab2 = _TraverseTabbedPage(tabbedPage);
                    if (nestedTab2 is null)
                        return null;
                    
                    foreach (var t in nestedTab2)
                    {
                        if (t is not null && t.GetType() == type)
                            return t as T;
                    }
                }
            }

            return default(T);
        }

    }
}
