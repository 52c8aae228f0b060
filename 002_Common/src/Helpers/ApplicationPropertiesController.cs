namespace Common.Helpers
{
    /// <summary>
    /// Application-wide page switches.
    /// </summary>
    public static class ApplicationPropertiesController
    {
        /// <summary>
        /// Signs the user out locally and shows the welcome page (App.DisplayAuthPage).
        /// </summary>
        public static void DisplayAuthPage()
        {
            App.Instance.DisplayAuthPage();
        }
    }
}
