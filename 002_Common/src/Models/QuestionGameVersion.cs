/*
 * Question game versions V1 and V2, valued one and two.
 */
namespace Common.Models
{
    public enum QuestionGameVersion
    {
        V1 = 1,
        V2 = 2
    }
}
