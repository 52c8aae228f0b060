/*
 * Holds default search values: an age range and an integer sex code.
 */
namespace Common.DataModels
{
    public class DefaultSearchValues
    {
        public int AgeFrom { get; set; }
        public int AgeTo { get; set; }
        public int Sex { get; set; }
    }
}
