namespace Common.Pages
{
    /// <summary>
    /// Marks the filter pages (GenericBaseFilterPage).
    /// </summary>
    public interface IGenericBaseFilterPage
    {
    }
}
