/*
 * Checks that PropertyStorage writes string, int and bool values to preferences.json in the folder
 * HOST_DATA_DIR names. It also checks that the folder is looked up again on each access, since
 * switching the variable switches which values are read. Unset values read as an empty string and
 * 0.
 */
using System;
using System.IO;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// PropertyStorage on the host's Essentials: values go to preferences.json in the folder that
    /// HOST_DATA_DIR names. Tests that change HOST_DATA_DIR share this collection.
    /// </summary>
    [Collection("HostData")]
    public class PropertyStorageTests
    {
        [Fact]
        public void WrittenValues_ReadBack_AndPersistInTheDataFolder()
        {
            var saved = Environment.GetEnvironmentVariable("HOST_DATA_DIR");
            // A new GUID-named temp folder, plus a sibling ending in "-other", keeps runs apart.
            var dir = Path.Combine(Path.GetTempPath(), "common-tests-" + Guid.NewGuid().ToString("N"));
            var other = dir + "-other";
            try
            {
                Environment.SetEnvironmentVariable("HOST_DATA_DIR", dir);
                PropertyStorage.AuthEmail = "someone@example.test";
                PropertyStorage.Credits = 42;
                PropertyStorage.IsDebug = true;

                Assert.Equal("someone@example.test", PropertyStorage.AuthEmail);
                Assert.Equal(42, PropertyStorage.Credits);
                Assert.True(PropertyStorage.IsDebug);

                var file = Path.Combine(dir, "preferences.json");
                Assert.True(File.Exists(file));
                Assert.Contains("someone@example.test", File.ReadAllText(file));

                // Another data folder holds none of it; back in the first, the values come from its file
                Environment.SetEnvironmentVariable("HOST_DATA_DIR", other);
                // In the other folder nothing was written, so the string reads as empty and the
                // int as 0.
                Assert.Equal(string.Empty, PropertyStorage.AuthEmail);
                Assert.Equal(0, PropertyStorage.Credits);

                Environment.SetEnvironmentVariable("HOST_DATA_DIR", dir);
                Assert.Equal("someone@example.test", PropertyStorage.AuthEmail);
                Assert.Equal(42, PropertyStorage.Credits);
                Assert.True(PropertyStorage.IsDebug);
            }
            finally
            {
                // Restores the saved variable, which may be null if it was unset, and deletes both
                // folders even after a failed assertion.
                Environment.SetEnvironmentVariable("HOST_DATA_DIR", saved);
                foreach (var d in new[] { dir, other })
                {
                    if (Directory.Exists(d))
                    {
                        Directory.Delete(d, true);
                    }
                }
            }
        }
    }
}
