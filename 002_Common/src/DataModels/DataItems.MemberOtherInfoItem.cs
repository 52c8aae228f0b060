/*
 * Free-text interests: music, books and films, sport, hobby and character.
 */
namespace Common.DataModels
{
    public class MemberOtherInfoItem
    {
        public string Music { get; set; }
        public string BookFilm { get; set; }
        public string Sport { get; set; }
        public string Hobby { get; set; }
        public string Character { get; set; }
    }
}
