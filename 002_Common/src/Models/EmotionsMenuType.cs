/*
 * Emotion menu options numbered implicitly from zero: Smiles, Stickers, then Giphy.
 */
namespace Common.Models
{
    public enum EmotionsMenuType
    {
        Smiles,
        Stickers,
        Giphy,
    }
}
