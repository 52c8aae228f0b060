/*
 * Carries one round of a question game. The response gives the age range now used and its limits,
 * the candidate users, and flags and counters for free points and new cards; each user has id,
 * photos, age, city, distance and a verified flag. MessagePack writes every member by its property
 * name.
 */
using MessagePack;
using System.Collections.Generic;

namespace Common.DataModels
{
    [MessagePackObject(true)]
    public class QuestionGameResponse
    {
        /// <summary>
        /// Both ranges use FromTo, so the current range can be checked against the limits.
        /// </summary>
        public FromTo CurrentAgeRange { get; set; }
        public FromTo AgeRangeLimits { get; set; }
        public List<QuestionGameUser> Users { get; set; }
        public bool GoingToBeMutual { get; set; }
        public bool GotDailyFreePoint { get; set; }
        public bool HasNewCards { get; set; }
        public bool IsInterestedInDating { get; set; }
        public bool HasPhotoWithFace { get; set; }
        public bool FreePointsDisabled { get; set; }
        public int VotesUntilFreePoint { get; set; }
        public bool GotFreePoint { get; set; }
        /// <summary>
        /// A list of string pairs keeps order and allows repeated keys, unlike a dictionary.
        /// </summary>
        public List<KeyValuePair<string, string>> TopVotes { get; set; }
    }

    [MessagePackObject(true)]
    public class QuestionGameUser
    {
        /// <summary>
        /// The id is a long here, not an int as in other member models.
        /// </summary>
        public long Id { get; set; }
        public string Photo { get; set; }
        public string Name { get; set; }
        public int Age { get; set; }
        public string City { get; set; }
        public int Distance { get; set; }
        public List<AlbumListItem> Photos { get; set; }
        public bool PhotoVerified { get; set; }
    }
}
