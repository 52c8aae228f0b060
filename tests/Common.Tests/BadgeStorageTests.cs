/*
 * Checks the process-wide BadgeStorage singleton. Update calls merge their counts per badge type,
 * and the BadgeUpdated event carries only the latest batch. A type that has never been sent reads
 * as zero. A page's badge can be set directly, or it can follow a type once the page is
 * registered. Because the singleton keeps its state between tests, each test reads only the types
 * and the freshly created pages it touches.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Models;
using Xamarin.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// BadgeStorage is one instance for the whole process; these tests run one at a time.
    /// </summary>
    [Collection("BadgeStorage")]
    public class BadgeStorageTests
    {
        /// <summary>
        /// Puts the same count in both Value and IntValue, so assertions can read either the text
        /// form or the numeric form.
        /// </summary>
        private static NotificationItem _Item(BadgeType type, int count, NotificationType notificationType = NotificationType.Red) =>
            new NotificationItem { Type = type, NotificationType = notificationType, Value = count, IntValue = count };

        [Fact]
        public void Update_StoresCountsPerType_AndRaisesOnlyTheUpdate()
        {
            var storage = BadgeStorage.Instance;
            Dictionary<BadgeType, NotificationItem> raised = null;
            // A local function, so the same delegate can be removed in the finally block; it keeps
            // only the last dictionary raised.
            void Handler(Dictionary<BadgeType, NotificationItem> badges) => raised = badges;

            storage.BadgeUpdated += Handler;
            try
            {
                storage.Update(new Dictionary<BadgeType, NotificationItem> { { BadgeType.Watchers, _Item(BadgeType.Watchers, 3) } });
                storage.Update(new Dictionary<BadgeType, NotificationItem> { { BadgeType.Comments, _Item(BadgeType.Comments, 4) } });

                Assert.NotNull(raised);
                // Only Comments is among the keys: the event carries the batch just passed to
                // Update, not the merged set that already holds Watchers.
                Assert.Equal(new[] { BadgeType.Comments }, raised.Keys.ToArray());

                // Types not in the second update keep their counts
                Assert.Equal(3, storage.Value(BadgeType.Watchers).IntValue);
                Assert.Equal(4, storage.Value(BadgeType.Comments).IntValue);
                Assert.Equal(3, storage.Badges.Single(x => x.Key == BadgeType.Watchers).Value.IntValue);

                // A newer count replaces the older
                storage.Update(new Dictionary<BadgeType, NotificationItem> { { BadgeType.Watchers, _Item(BadgeType.Watchers, 9) } });
                Assert.Equal("9", storage.Value(BadgeType.Watchers).Value.ToString());
            }
            finally
            {
                // Unsubscribing in finally stops the singleton from calling into this test after
                // it ends, even when an assertion fails.
                storage.BadgeUpdated -= Handler;
            }
        }

        [Fact]
        public void Value_OfATypeNotSentYet_IsZero()
        {
            // No test in this class sends HolidayGameLove, so the storage has no entry for it and
            // returns a zero item.
            var item = BadgeStorage.Instance.Value(BadgeType.HolidayGameLove);

            Assert.Equal("0", item.Value.ToString());
            Assert.Equal(0, item.IntValue);
            Assert.Equal(NotificationType.None, item.NotificationType);
        }

        [Fact]
        public void PageBadge_SetCountsAndResets()
        {
            var storage = BadgeStorage.Instance;
            // A new page has no badge yet, so its count starts at 0.
            var page = new ContentPage();

            Assert.Equal(0, storage.NumericValue(page));

            storage.Set(page, "5", Color.Red);
            Assert.Equal(5, storage.NumericValue(page));

            // A null color still replaces the count.
            storage.Set(page, "12", null);
            Assert.Equal(12, storage.NumericValue(page));

            storage.Set(page, "0", Color.Red);
            Assert.Equal(0, storage.NumericValue(page));

            storage.Set(page, "2", Color.Red);
            // Reset brings a set badge back to 0, as Set with "0" did above.
            storage.Reset(page);
            Assert.Equal(0, storage.NumericValue(page));

            // Another page has a badge of its own
            var other = new ContentPage();
            storage.Set(other, "1", Color.Red);
            Assert.Equal(0, storage.NumericValue(page));
            Assert.Equal(1, storage.NumericValue(other));
        }

        [Fact]
        public void RegisteredPage_FollowsItsType()
        {
            var storage = BadgeStorage.Instance;
            var page = new ContentPage();

            // After Register, this page's count follows Update calls for OnlineMembers.
            storage.Register(page, BadgeType.OnlineMembers);
            storage.Update(new Dictionary<BadgeType, NotificationItem> { { BadgeType.OnlineMembers, _Item(BadgeType.OnlineMembers, 6) } });
            Assert.Equal(6, storage.NumericValue(page));

            storage.Update(new Dictionary<BadgeType, NotificationItem> { { BadgeType.Messages, _Item(BadgeType.Messages, 2) } });
            // An update of another type leaves the registered page at 6.
            Assert.Equal(6, storage.NumericValue(page));

            storage.Update(new Dictionary<BadgeType, NotificationItem> { { BadgeType.OnlineMembers, _Item(BadgeType.OnlineMembers, 0) } });
            // A zero count for the registered type clears the page's badge as well.
            Assert.Equal(0, storage.NumericValue(page));
        }
    }
}
