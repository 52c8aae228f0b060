/*
 * Editor modes, with Create as the default zero and Edit as one.
 */
namespace Common.Models.Views
{
    public enum EditorMode
    {
        Create = 0,
        Edit = 1
    }
}
