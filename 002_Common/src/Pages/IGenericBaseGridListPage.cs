namespace Common.Pages
{
    /// <summary>
    /// Marks the grid list pages (GenericBaseGridListPage).
    /// </summary>
    public interface IGenericBaseGridListPage
    {
    }
}
