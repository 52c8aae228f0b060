// Stand-in for the device's build of Xamarin.Essentials: DeviceInfo and DevicePlatform. This
// device is an Android-like phone: the host machine's name as the model, its OS version.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only Android and iOS exist here, while the library's DevicePlatform also has others such as
    /// UWP and Unknown.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name == null ? 0 : _name.GetHashCode();

        public override string ToString() => _name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;

        public static string Manufacturer => "Host";

        public static string VersionString => Version.ToString();

        public static Version Version => Environment.OSVersion.Version;

        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
