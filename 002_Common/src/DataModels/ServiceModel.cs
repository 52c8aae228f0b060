namespace Common.DataModels
{
    /// <summary>
    /// Holder of the values the service models send; imported with using static.
    /// </summary>
    public static class ServiceModel
    {
        /// <summary>
        /// The profile vote kind; the name, not the number, is sent as type.
        /// </summary>
        public enum AngelDevilTypes
        {
            Angel,
            Devil
        }
    }
}
