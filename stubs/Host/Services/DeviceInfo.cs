// Stands in for the Android head's IDeviceInfo: an Android 13 phone.
using System;
using Common.Services;

namespace Host.Services
{
    public class DeviceInfo : IDeviceInfo
    {
        public string Os { get; set; } = "android";

        public Version OsVersion { get; set; } = new Version(13, 0);

        public string GetDeviceLog()
        {
            return $"Host phone stand-in, {Os} {OsVersion}, {Environment.OSVersion}";
        }
    }
}
