/*
 * Two string constants naming lock kinds; the class has no other members.
 */
namespace Common.Models.Views;

public class ThreadLockType
{
	public const string NotInterestedBuyVip = "not_interested_buy_vip";

	public const string UploadPhotoOrBuyVip = "upload_photo_or_buy_vip";
}
