/*
 * Filter page for albums that uses the "Album" prefix and passes each filter item through
 * unchanged. On close it flags the newest and top gallery pages to reload and drops their cached
 * route responses, so both refetch with the new filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Members;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
	internal class FilterPage : GenericBaseFilterPage<FilterItem>
	{
		public FilterPage() : base(new RouteRequest("gallery/filter"))
		{
			Helpers.Reports.Page(GetType(), TitleReports = "Galerija - filtras");
		}

		protected override string FilterPrefix()
		{
			return "Album";
		}

		protected override FilterItem FilterItem(FilterItem data)
		{
			return data;
		}

		protected override async Task CloseCallback()
		{
			PropertyStorage.SetShouldReloadPage(typeof(NewestPage));
			PropertyStorage.SetShouldReloadPage(typeof(TopPage));

			// Only the newest and top gallery cache entries are dropped; other cached routes stay.
			await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
			{
				RouterRequestCacheKey.GalleryNewest,
				RouterRequestCacheKey.GalleryTop,
			});
		}
	}
}
