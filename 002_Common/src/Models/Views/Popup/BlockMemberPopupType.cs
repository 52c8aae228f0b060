/*
 * Block popup variants numbered zero to six, with Block as the default of an unset value.
 */
namespace Common.Models.Views.Popup
{
    public enum BlockMemberPopupType
    {
        Block = 0,
        Report = 1,
        RateAndBlock = 2,
        Standard = 3,
        Review = 4,
        NewBlockPopup = 5,
        ChangeBlockReasonPopup = 6,
    }
}
