// Stand-in for the Plugin.Media package: its failures.
using System;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// The photo's file does not exist.
    /// </summary>
    public class MediaFileNotFoundException : Exception
    {
        public MediaFileNotFoundException(string path) : base($"Media file not found: {path}")
        {
        }
    }

    /// <summary>
    /// The camera or gallery permission was not granted.
    /// </summary>
    public class MediaPermissionException : Exception
    {
    }
}
