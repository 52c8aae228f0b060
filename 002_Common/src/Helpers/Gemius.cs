/*
 * Page and Action take a name and properties and return without doing anything.
 */
using System.Collections.Generic;

namespace Common.Helpers
{
    public static class Gemius
    {
        public static void Page(string name, Dictionary<string, string> properties)
        {
        }

        public static void Action(string name, Dictionary<string, string> properties)
        {
        }
    }
}
