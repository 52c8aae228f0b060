/*
 * Holds a chosen smiley category, the list of all categories and the list of emotions.
 */
using System.Collections.Generic;

namespace Common.DataModels
{
    public class SmileItem
    {
        public SmileCategoryItem Category { get; set; }
        public List<SmileCategoryItem> Categories { get; set; }
        public List<SmileEmotionItem> Emotions { get; set; }
    }
}
