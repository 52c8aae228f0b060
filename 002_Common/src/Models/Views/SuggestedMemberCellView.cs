/*
 * A list cell on a red background that shows a suggested member, with a cancel image button at its
 * end. Tapping the cell passes the stored member to tapCallback, and the button invokes
 * closeCallback.
 */
using System;
using Common.DataModels;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views;

public class SuggestedMemberCellView : ThreadListItemDataTemplateViewModel
{
	private readonly Action _closeCallback;

	private MemberListItem _item;

	public SuggestedMemberCellView(Action<MemberListItem> tapCallback, Action closeCallback)
		: base(ColorPalette.Red.Background)
	{
		_closeCallback = closeCallback;
		base.GestureRecognizers.Add(new TapGestureRecognizer
		{
			Command = SingleRunCommand.Create(delegate
			{
				// Reads _item when the tap happens, so it passes the member from the latest
				// SetMember call, or null if SetMember was never called.
				tapCallback?.Invoke(_item);
			})
		});
	}

	protected override View Append()
	{
		return AppButton.Image("ico_cancel_white", delegate
		{
			_closeCallback?.Invoke();
		}, 25, 25, "ImageButton");
	}

	public void SetMember(MemberListItem item)
	{
		// The assignment stores the item and also passes it to Update, together with two
		// translated texts.
		Update(_item = item, Translation.T("Šiandien"), Translation.T("Ieško pažinčių, gal pakalbinsi?"));
	}
}
