/*
 * One emotion in a pack; Name is a number, with its emotion text and unicode.
 */
namespace Common.DataModels
{
    public class SmileEmotionItem
    {
        public long Pack { get; set; }
        public long Name { get; set; }
        public string Emotion { get; set; }
        public string Unicode { get; set; }
    }
}
