/*
 * Declares one lookup that maps a file name to a local file path string.
 */
namespace Common.Helpers
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
