/*
 * Checks the app's small helpers: scheme fixing of addresses with and without the server setting,
 * URL-safe base64, the paged list's flags, badge counts, dictionary building from a query and the
 * single-run guards. The two FixSchema tests change COMMON_SERVER_URL in the process, so the class
 * sits in a collection that runs without parallelization, and each of them puts the earlier value
 * back in a finally block.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Tests that set COMMON_SERVER_URL run alone, so no other test sees the server address.
    /// </summary>
    [CollectionDefinition("ServerUrl", DisableParallelization = true)]
    public class ServerUrlCollection
    {
    }

    [Collection("ServerUrl")]
    public class HelpersTests
    {
        [Fact]
        public void FixSchema_MakesSchemeRelativeAddressesAbsolute()
        {
            // The process may already hold an address, such as the one AppFixture sets; it is put
            // back afterwards so the app tests keep reaching their server.
            var saved = Environment.GetEnvironmentVariable(StringHelpers.ServerUrlVariable);
            try
            {
                // With no server setting, FixSchema falls back to https, as the first assertion
                // shows.
                Environment.SetEnvironmentVariable(StringHelpers.ServerUrlVariable, null);

                Assert.Equal("https://mx.valdetec.example/a/b?c=1", StringHelpers.FixSchema("//mx.valdetec.example/a/b?c=1"));
                // The scheme argument picks the scheme that goes in front of the "//".
                Assert.Equal("http://img.valdetec.example/x.jpg", "//img.valdetec.example/x.jpg".FixSchema("http"));
                Assert.Equal("https://img.valdetec.example/x.jpg", "//img.valdetec.example/x.jpg".FixSchema("https"));

                // Absolute, relative and missing addresses are left alone
                Assert.Equal("http://other.example/p", "http://other.example/p".FixSchema());
                Assert.Equal("profile/abc.jpg", "profile/abc.jpg".FixSchema("http"));
                Assert.Null(((string)null).FixSchema());
                Assert.Equal(string.Empty, string.Empty.FixSchema());
            }
            finally
            {
                Environment.SetEnvironmentVariable(StringHelpers.ServerUrlVariable, saved);
            }
        }

        [Fact]
        public void FixSchema_ServerSetting_PointsEveryHostAtTheServer()
        {
            var saved = Environment.GetEnvironmentVariable(StringHelpers.ServerUrlVariable);
            try
            {
                // With the setting, only the scheme-relative host is swapped for the server's,
                // while the path and query stay. The setting's trailing slash is neither doubled
                // nor added before a query or at the end.
                Environment.SetEnvironmentVariable(StringHelpers.ServerUrlVariable, "http://127.0.0.1:5080/");

                Assert.Equal("http://127.0.0.1:5080/a/b?c=1", "//mx.valdetec.example/a/b?c=1".FixSchema());
                // The scheme comes from the setting, not the argument: "https" is asked for and
                // the result is http.
                Assert.Equal("http://127.0.0.1:5080/websync.ashx", "//websync.valdetec.example/websync.ashx".FixSchema("https"));
                Assert.Equal("http://127.0.0.1:5080?q=1", "//mano.valdetec.example?q=1".FixSchema("http"));
                Assert.Equal("http://127.0.0.1:5080", "//ax.valdetec.example".FixSchema());

                // Addresses that are not scheme-relative keep their hosts
                Assert.Equal("https://cdn.example/x.jpg", "https://cdn.example/x.jpg".FixSchema());

                // Unset again, nothing changes
                Environment.SetEnvironmentVariable(StringHelpers.ServerUrlVariable, "");
                // An empty setting counts as unset, so the https default comes back.
                Assert.Equal("https://mx.valdetec.example/a", "//mx.valdetec.example/a".FixSchema());
            }
            finally
            {
                Environment.SetEnvironmentVariable(StringHelpers.ServerUrlVariable, saved);
            }
        }

        [Theory]
        [InlineData("https://ax.valdetec.example/vip?x=1&y=2")]
        [InlineData("?>?")]
        [InlineData("ab")]
        [InlineData("Žinutė ąčęėįšųūž 🙂")]
        public void ToBase64UrlString_RoundTripsThroughFromBase64UrlString(string text)
        {
            // The cases include bytes that plain base64 writes as '+' or '/', and non-ASCII
            // letters and an emoji that take several bytes each.
            var encoded = text.ToBase64UrlString();

            Assert.DoesNotContain('+', encoded);
            Assert.DoesNotContain('/', encoded);
            Assert.DoesNotContain('=', encoded);
            Assert.Equal(text, encoded.FromBase64UrlString());
        }

        [Fact]
        public void ToBase64UrlString_UsesTheUrlAlphabetWithoutPadding()
        {
            // "?>?" is "Pz4/" in base64
            Assert.Equal("Pz4_", "?>?".ToBase64UrlString());
            // Plain base64 of "ab" is "YWI=", and the expected "YWI" shows the padding is dropped.
            Assert.Equal("YWI", StringHelpers.ToBase64UrlString("ab"));
            // Null gives an empty string, not null.
            Assert.Equal(string.Empty, ((string)null).ToBase64UrlString());
        }

        [Fact]
        public void PaggedList_FlagsFollowTheZeroBasedIndex()
        {
            var items = Enumerable.Range(10, 5).ToList();

            // The arguments are the whole list, its count, a zero-based page index and the page
            // size. Five items with size 1 make 5 pages, and index 2 holds items[2], which is 12,
            // with pages 1 and 3 on either side.
            var middle = new PaggedList<int>(items, items.Count, 2, 1);
            Assert.True(middle.HasPreviousPage);
            Assert.True(middle.HasNextPage);
            Assert.Equal(1, middle.PreviousPage);
            Assert.Equal(3, middle.NextPage);
            Assert.Equal(5, middle.TotalPages);
            Assert.Equal(new[] { 12 }, middle);

            var first = new PaggedList<int>(items, items.Count, 0, 1);
            Assert.False(first.HasPreviousPage);
            Assert.True(first.HasNextPage);

            var last = new PaggedList<int>(items, items.Count, 4, 1);
            Assert.True(last.HasPreviousPage);
            Assert.False(last.HasNextPage);

            // Five items in pages of 2 make ceil(5/2) = 3 pages. Index 1 takes items 2 and 3, and
            // index 2 is still ahead.
            var bigPages = new PaggedList<int>(items, items.Count, 1, 2);
            Assert.Equal(3, bigPages.TotalPages);
            Assert.Equal(new[] { 12, 13 }, bigPages);
            Assert.True(bigPages.HasNextPage);

            var single = new PaggedList<int>(new[] { 1 }, 1, 0, 1);
            Assert.False(single.HasPreviousPage);
            Assert.False(single.HasNextPage);
        }

        [Fact]
        public void TabBadgeHelper_Normalize_MissingOrNegativeIsZero()
        {
            // A missing or negative badge count both become 0, while a positive one passes
            // through.
            Assert.Equal(0, TabBadgeHelper.Normalize(null));
            Assert.Equal(0, TabBadgeHelper.Normalize(-3));
            Assert.Equal(7, TabBadgeHelper.Normalize(7));
        }

        [Fact]
        public void SafeToDictionary_KeepsTheFirstValueOfARepeatedKey()
        {
            // "b" has no "=", so its value comes from FirstOrDefault as null. The second "a" is
            // dropped instead of throwing, as ToDictionary would.
            var query = "a=1&b&a=2".Split('&').Select(q => q.Split('='))
                .SafeToDictionary(q => q.FirstOrDefault(), q => q.Skip(1).FirstOrDefault());

            Assert.Equal(2, query.Count);
            Assert.Equal("1", query["a"]);
            Assert.Null(query["b"]);
        }

        [Fact]
        public async Task SingleRun_ATurnedAwayCall_LeavesTheBlockToTheRunThatSetIt()
        {
            // A task that runs past the delay: the calls that come while it runs are turned away.
            var first = new TaskCompletionSource<bool>();
            var runs = 0;
            // Not awaited: this run holds the block until first completes, so both calls after it
            // are turned away and runs stays 1.
            var running = SingleRunFunction.SingleRun(async () => { runs++; await first.Task; }, 50);
            await SingleRunFunction.SingleRun(async () => { runs++; await Task.CompletedTask; }, 50);
            await SingleRunFunction.SingleRun(() => runs++, 50);
            Assert.Equal(1, runs);
            first.SetResult(true);
            await running;

            // A command's taps: the second comes halfway through the first run's delay.
            var taps = 0;
            // Taps at 0 ms and 1000 ms fall within the first run's 2000 ms, so the second is
            // turned away.
            var command = SingleRunCommand.Create(() => taps++, 2000);
            command.Execute(null);
            await Task.Delay(1000);
            command.Execute(null);
            // This waits until the first run's block lifts, so the next tap counts as the second
            // run.
            while (!command.CanExecute(null))
                await Task.Delay(10);
            command.Execute(null);
            // Past the end of the second tap's wait, within the third tap's run.
            await Task.Delay(1500);
            // This tap comes after the second tap's own wait would have ended but inside the third
            // tap's run. It is turned away only if the second tap did not clear the block, which
            // leaves 2 taps.
            command.Execute(null);
            Assert.Equal(2, taps);
        }
    }
}
