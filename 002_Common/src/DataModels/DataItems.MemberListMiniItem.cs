/*
 * Minimal member record with id, status, sex, photo and the three VIP tier flags, and no name or
 * age.
 */
namespace Common.DataModels
{
    public class MemberListMiniItem
    {
        public long Id { get; set; }
        public int Status { get; set; }
        public int Sex { get; set; }
        public string Photo { get; set; }
        public bool IsVipDiamond { get; set; }
        public bool IsVipGold { get; set; }
        public bool IsVipSilver { get; set; }

    }
}
