/*
 * A tabbed page base whose Android tab bar sits at the top.
 */
namespace Common.Pages
{
	using Common.Models;

	public class BaseTopTabbedPage : BaseTabbedPage
	{
		protected BaseTopTabbedPage() : base(false)
		{
		}
	}
}
