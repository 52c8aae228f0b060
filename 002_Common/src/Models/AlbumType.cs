/*
 * Album categories numbered zero to five, with All as the default zero value.
 */
namespace Common.Models
{
    public enum AlbumType
    {
        All = 0,
        Messages = 1,
        Feed = 2,
        Mobile = 3,
        Porno = 4,
        Special = 5
    }
}
