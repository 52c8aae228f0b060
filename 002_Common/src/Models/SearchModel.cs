/*
 * Builds a set of profile search filters from either a raw query string or RouteParams, reading
 * the same keys in both paths, and reports through IsDetailedSearch whether any filter beyond the
 * basic ones is set. Both FromQueryString overloads fill the scalar and array properties first.
 * They then decode the optional "vietovep" value from Base64 URL form and shorten it with
 * GetShortName. Decoding and shortening run inside a catch-all, so a bad location value only
 * leaves ShortLocationDisplay unset while every other field is kept.
 */
using Common.Extensions;
using Common.Models.Route;
using System;
using System.Linq;

namespace Common.Models
{
    public class SearchModel
    {
        public int AgeFrom { get; set; }
        public int AgeTo { get; set; }
        public int Sex { get; set; }
        public string Name { get; set; }
        public int Photo { get; set; }
        public int Tag { get; set; }
        public string TagSearch { get; set; }
        /// <summary>
        /// IsDetailedSearch treats each array filter as unset when it is null, empty or contains 0.
        /// </summary>
        public int[] InterestedIn { get; set; }
        public int[] Zodiac { get; set; }
        public int[] Family { get; set; }
        public int[] Kids { get; set; }
        public int[] Height { get; set; }
        public int[] Body { get; set; }
        public int[] Eyes { get; set; }
        public int[] Hair { get; set; }
        public int[] Education { get; set; }
        public int[] Smoking { get; set; }
        public int[] Alcohol { get; set; }
        /// <summary>
        /// Set only from the decoded "vietovep" value, so it stays null when that key is missing or
        /// empty, or when decoding or shortening throws.
        /// </summary>
        public string ShortLocationDisplay { get; set; }
        public static SearchModel FromQueryString(string searchParams)
        {
            // ParseQueryString ignores a leading '?' and returns values URL-decoded; a key absent
            // from the string reads as null and is passed to the parse helpers as is.
            var query = System.Web.HttpUtility.ParseQueryString(searchParams);
            var model = new SearchModel
            {
                Name = query["vardas"],
                Photo = query["nuotrauka"].ParseIntOrDefault(),
                Tag = query["pomegis"].ParseIntOrDefault(),
                TagSearch = query["pomegis2"],
                Sex = query["lytis"].ParseIntOrDefault(),
                InterestedIn = query["domina"].ParseArrayOfIntOrDefault(),
                Zodiac = query["zodiakas"].ParseArrayOfIntOrDefault(),
                Family = query["seima"].ParseArrayOfIntOrDefault(),
                Kids = query["vaikai"].ParseArrayOfIntOrDefault(),
                Height = query["ugis"].ParseArrayOfIntOrDefault(),
                Body = query["sudejimas"].ParseArrayOfIntOrDefault(),
                Eyes = query["akys"].ParseArrayOfIntOrDefault(),
                Hair = query["plaukai"].ParseArrayOfIntOrDefault(),
                Education = query["issilavinimas"].ParseArrayOfIntOrDefault(),
                Smoking = query["rukymas"].ParseArrayOfIntOrDefault(),
                Alcohol = query["alkoholi"].ParseArrayOfIntOrDefault(),
                AgeFrom = query["amzius"].ParseIntOrDefault(),
                AgeTo = query["amzius2"].ParseIntOrDefault(),
            };
            // The model is built before the try, so an exception from decoding still returns the
            // filters already parsed.
            try
            {
                var shortLocationDisplay = query["vietovep"];
                if (!string.IsNullOrEmpty(shortLocationDisplay))
                {
                    shortLocationDisplay = shortLocationDisplay.FromBase64UrlString();
                    model.ShortLocationDisplay = GetShortName(shortLocationDisplay);
                }
                return model;
            }
            catch
            {
                return model;
            }
        }
        /// <summary>
        /// Reads the same keys as the string overload, so both routes give the same model for the
        /// same filters; a new filter has to be added to both key lists.
        /// </summary>
        public static SearchModel FromQueryString(RouteParams query)
        {
            var model = new SearchModel
            {
                Name = query.Get<string>("vardas"),
                Photo = query.Get("nuotrauka", (int)0),
                Tag = query.Get("pomegis", (int)0),
                TagSearch = query.Get<string>("pomegis2"),
                Sex = query.Get("lytis", (int)0),
                InterestedIn = query.GetAll<int>("domina"),
                Zodiac = query.GetAll<int>("zodiakas"),
                Family = query.GetAll<int>("seima"),
                Kids = query.GetAll<int>("vaikai"),
                Height = query.GetAll<int>("ugis"),
                Body = query.GetAll<int>("sudejimas"),
                Eyes = query.GetAll<int>("akys"),
                Hair = query.GetAll<int>("plaukai"),
                Education = query.GetAll<int>("issilavinimas"),
                Smoking = query.GetAll<int>("rukymas"),
                Alcohol = query.GetAll<int>("alkoholi"),
                AgeFrom = query.Get("amzius", (int)0),
                AgeTo = query.Get("amzius2", (int)0),
            };
            try
            {
                var shortLocationDisplay = query.Get<string>("vietovep");
                if (!string.IsNullOrEmpty(shortLocationDisplay))
                {
                    shortLocationDisplay = shortLocationDisplay.FromBase64UrlString();
                    model.ShortLocationDisplay = GetShortName(shortLocationDisplay);
                }
                return model;
            }
            catch
            {
                return model;
            }
        }
        public bool IsDetailedSearch
        {
            get
            {
                // Returns false only when every listed filter is unset; Sex, AgeFrom, AgeTo and
                // ShortLocationDisplay are not checked and never make a search detailed. A 0
                // anywhere in an array counts as unset, so Zodiac = [0, 3] still gives false, and
                // InterestedIn is also unset when it contains 18.
                if (string.IsNullOrEmpty(Name) &&
                    Photo == 0 &&
                    Tag == 0 &&
                    string.IsNullOrEmpty(TagSearch) &&
                    (InterestedIn == null || InterestedIn.Length == 0
                        || InterestedIn.Contains(0) || InterestedIn.Contains(18)) &&
                    (Zodiac == null || Zodiac.Length == 0 || Zodiac.Contains(0)) &&
                    (Family == null || Family.Length == 0 || Family.Contains(0)) &&
                    (Kids == null || Kids.Length == 0 || Kids.Contains(0)) &&
                    (Height == null || Height.Length == 0 || Height.Contains(0)) &&
                    (Body == null || Body.Length == 0 || Body.Contains(0)) &&
                    (Eyes == null || Eyes.Length == 0 || Eyes.Contains(0)) &&
                    (Hair == null || Hair.Length == 0 || Hair.Contains(0)) &&
                    (Education == null || Education.Length == 0 || Education.Contains(0)) &&
                    (Smoking == null || Smoking.Length == 0 || Smoking.Contains(0)) &&
                    (Alcohol == null || Alcohol.Length == 0 || Alcohol.Contains(0))
                    )
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins, so a name holding both a comma and
        /// a '+' is cut at the comma.
        /// </summary>
        private static string GetShortName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            else if (name.Contains(','))
            {
                // Keeps the text before the first comma: "Vilnius, Lithuania" gives "Vilnius".
                return name.Split(',')[0];
            }
            else if (name.Contains('+'))
            {
                // Keeps everything after the first '+': "A+B" gives "B".
                return name.Substring(name.IndexOf('+') + 1);
            }
            else if (name.Contains("150 km"))
            {
                // "150 km" must be tested before "50 km", because "150 km" also contains "50 km"
                // and would otherwise return "+50 km".
                return "+150 km";
            }
            else if (name.Contains("100 km"))
            {
                return "+100 km";
            }
            else if (name.Contains("50 km"))
            {
                return "+50 km";
            }
            else if (name.Contains("("))
            {
                // Returns the text between the first '(' and the first ')': "City (Region)" gives
                // "Region".
                var posA = name.IndexOf("(");
                var posB = name.IndexOf(")");
                return name.Substring(posA + 1, posB - posA - 1);
            }
            return name;
        }
    }
}
