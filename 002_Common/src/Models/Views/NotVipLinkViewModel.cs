/*
 * A Xamarin.Forms button that also carries two strings, Value and Hidden, which the second
 * constructor sets together.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
	public class NotVipLinkViewModel : Button
	{
		public NotVipLinkViewModel()
		{
		}

		public NotVipLinkViewModel(string value, string hidden)
		{
			Value = value;
			Hidden = hidden;
		}

		public string Value { get; set; }

		public string Hidden { get; set; }
	}
}
