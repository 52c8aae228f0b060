/*
 * Settable OS name and version of the device, plus a device log string.
 */
using System;

namespace Common.Services
{
    public interface IDeviceInfo
    {
        string Os { get; set; }
        Version OsVersion { get; set; }

        string GetDeviceLog();
    }
}
