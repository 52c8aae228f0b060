/*
 * Joins a file name onto the MyDocuments folder to form a local file path.
 */
using System;
using Common.Helpers;

namespace Common.Droid.Helpers
{
    public class FileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            // Path.Combine returns the file name as-is when it is already an absolute path.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
        }
    }
}
