/*
 * Named options with fixed, non-contiguous codes from 10 to 23; because of the gaps, a cast
 * integer may match no member.
 */
namespace Common.Models
{
    public enum Domina
    {
        Susirasinejimas = 10,
        LaisvalaikisKartu = 11,
        Draugyste = 13,
        IlgalaikiaiSantykiai = 15,
        TrumpalaikiaiSantykiai = 16,
        KitiDalykai = 17,
        BetKokiosPazintys = 18,
        PazintysNedomina = 19,
        Susitikimai = 22,
        V2 = 23
    }
}
