using Common.Helpers;
using Common.Models.Locale;
using System;
using Xamarin.Forms;

namespace Common.Models.Views
{
    /// <summary>
    /// Notice about quick replies that starts hidden. The caller decides when to show it.
    /// </summary>
    public class QuickieInfoCellView : NoticeView
    {
        #region public properties

        /// <summary>
        /// Height the cards' photos give up while the notice shows; not read anywhere in this class.
        /// </summary>
        public int ReservedVerticalSpace = 40;

        #endregion

        #region constructor

        public QuickieInfoCellView(Action callback) : base("Greitai atsakyk į \"Užklausų” žinutes".T(), "Plačiau".T(), () =>
        {
            callback?.Invoke();
        })
        {
            IsVisible = false;
            Padding = new Thickness(10, 10, 10, 0);
        }

        #endregion
    }
}
