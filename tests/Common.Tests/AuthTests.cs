/*
 * Checks how Auth keeps the signed-in member in PropertyStorage, and reads the preferences file on
 * disk to confirm it. xUnit builds a fresh instance for each fact, so the constructor points
 * HOST_DATA_DIR at an unused temp folder and Dispose restores it. The tests in the shared
 * "HostData" collection run one at a time, so this process-wide variable is not changed under
 * them.
 */
using System;
using System.IO;
using Common.DataModels;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Auth keeps the signed-in member in PropertyStorage (the host's preferences file in
    /// HOST_DATA_DIR); each test uses a data folder of its own.
    /// </summary>
    [Collection("HostData")]
    public class AuthTests : IDisposable
    {
        /// <summary>
        /// The value before the test, put back in Dispose. If it was unset this is null, and
        /// setting null removes the variable again.
        /// </summary>
        private readonly string _saved = Environment.GetEnvironmentVariable("HOST_DATA_DIR");
        /// <summary>
        /// A new GUID per instance gives each fact a folder with no preferences.json, so nothing
        /// signed in carries over.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "common-tests-" + Guid.NewGuid().ToString("N"));

        public AuthTests()
        {
            Environment.SetEnvironmentVariable("HOST_DATA_DIR", _dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOST_DATA_DIR", _saved);
            // A fact that never wrote preferences leaves no folder, and Directory.Delete would
            // throw on a missing one.
            if (Directory.Exists(_dir))
            {
                Directory.Delete(_dir, true);
            }
        }

        [Fact]
        public void Set_StoresTheCredentialsInPropertyStorage()
        {
            // This holds only because the folder is new.
            Assert.False(Auth.IsAuthenticated);

            Auth.Set("12345", "ident-abc");

            Assert.True(Auth.IsAuthenticated);
            Assert.Equal("12345", Auth.Id);
            Assert.Equal("ident-abc", Auth.Ident);
            Assert.Equal("12345", PropertyStorage.Id);
            Assert.Equal("ident-abc", PropertyStorage.Ident);
            // Set must write through to the file, not just keep the values in memory.
            Assert.Contains("ident-abc", File.ReadAllText(Path.Combine(_dir, "preferences.json")));
        }

        [Fact]
        public void IsAuthenticated_NeedsBothIdAndIdent()
        {
            // An empty string counts as missing, for the id and the ident alike.
            Auth.Set("12345", "");
            Assert.False(Auth.IsAuthenticated);

            Auth.Set("", "ident-abc");
            Assert.False(Auth.IsAuthenticated);
        }

        [Fact]
        public void Reset_DropsTheCredentialsAndVip()
        {
            Auth.Set("12345", "ident-abc");
            PropertyStorage.IsVip = true;
            PropertyStorage.LastThreadId = "77";

            Auth.Reset();

            Assert.False(Auth.IsAuthenticated);
            // After Reset the values read back as empty strings, not null.
            Assert.Equal(string.Empty, PropertyStorage.Id);
            Assert.Equal(string.Empty, PropertyStorage.Ident);
            Assert.False(PropertyStorage.IsVip);
            Assert.Equal(string.Empty, PropertyStorage.LastThreadId);
        }

        [Fact]
        public void SetUser_CopiesTheMemberState_AndKeepsTheCredentials()
        {
            Auth.Set("12345", "ident-abc");

            Auth.SetUser(new NavigationUserItem
            {
                Id = 12345,
                Sex = 2,
                Age = 31,
                CityId = 9,
                IsVipGold = true,
                HasPhotoWithFace = true,
                IsForeigner = true,
                Credits = 40,
                CreditsShare = CreditsShareType.Percent25,
                Restrictions = RestrictedArea.LocalPayments,
                Ident = "other-ident",
                CookieToken = "cookie-token"
            });

            Assert.True(Auth.IsAuthenticated);
            // SetUser keeps the ident given to Set, even though the item carries "other-ident".
            Assert.Equal("ident-abc", Auth.Ident);
            Assert.Equal(2, PropertyStorage.Sex);
            Assert.Equal(31, PropertyStorage.Age);
            Assert.Equal(9, PropertyStorage.CityId);
            // IsVip ends up true although only IsVipGold was given.
            Assert.True(PropertyStorage.IsVip);
            Assert.True(PropertyStorage.IsVipGold);
            Assert.False(PropertyStorage.IsVipDiamond);
            Assert.True(PropertyStorage.HasPhotoWithFace);
            Assert.True(PropertyStorage.IsForeigner);
            Assert.Equal(40, PropertyStorage.Credits);
            // CreditsShareType.Percent25 reads back as the number 25.
            Assert.Equal(25, PropertyStorage.CreditsShare);
            Assert.Equal(RestrictedArea.LocalPayments, PropertyStorage.Restrictions);
        }

        [Fact]
        public void SetUser_Null_SignsOut()
        {
            Auth.Set("12345", "ident-abc");

            Auth.SetUser(null);

            Assert.False(Auth.IsAuthenticated);
        }
    }
}
