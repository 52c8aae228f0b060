using System;

namespace Common.Models.Routes
{
    /// <summary>
    /// Names the router path a page is opened by (for example "photocompetition/old").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RoutesAttribute : Attribute
    {
        public RoutesAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
