/*
 * Checks the string helpers (base64url reading, number parsing with defaults, slugs) and the
 * RestrictedArea flag checks.
 */
using Common.Extensions;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    public class StringRulesTests
    {
        [Fact]
        public void FromBase64UrlString_ReadsUnpaddedUrlAlphabet()
        {
            // "?>?" is "Pz4/" in base64: the url form swaps '/' for '_' and drops the padding
            Assert.Equal("?>?", "Pz4_".FromBase64UrlString());
            // Unpadded input is read too: "YWI" lacks its trailing "=".
            Assert.Equal("ab", "YWI".FromBase64UrlString());
            Assert.Equal(string.Empty, "".FromBase64UrlString());
        }

        [Fact]
        public void ParseArrayOfIntOrDefault_SkipsWhatIsNotANumber()
        {
            // "x" is skipped instead of failing the whole parse.
            Assert.Equal(new[] { 1, 3 }, "1,x,3".ParseArrayOfIntOrDefault());
            // An empty string gives back the default array.
            Assert.Equal(new[] { 7 }, "".ParseArrayOfIntOrDefault(new[] { 7 }));
            Assert.Equal(5, "five".ParseIntOrDefault(5));
        }

        [Fact]
        public void Slugify_LowersJoinsWithDashesAndDropsDiacritics()
        {
            Assert.Equal("sveiki-zmones", "Sveiki žmonės!".Slugify());
        }

        [Fact]
        public void RestrictedArea_AnyFlagRestricts()
        {
            Assert.True(RestrictedArea.All.IsRestricted(RestrictedArea.LocalPayments));
            // With no flag set, nothing is restricted, not even All.
            Assert.True(RestrictedArea.None.IsNotRestricted(RestrictedArea.All));
        }
    }
}
