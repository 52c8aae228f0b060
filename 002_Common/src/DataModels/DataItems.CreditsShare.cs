/*
 * Pairs a credit amount with a share value, both integers.
 */
namespace Common.DataModels
{
    public class CreditsShare
    {
        public int Credits { get; set; }
        public int Share { get; set; }
    }
}
