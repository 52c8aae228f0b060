/*
 * Responses in the messages game, numbered zero to two, with NotInterested as the default.
 */
namespace Common.Models
{
    public enum MessagesGameResponseType
    {
        NotInterested = 0,
        NotInterestedWithoutPhoto = 1,
        SayHi = 2
    }
}
