// Machine translation, an outside service that can't be had here: a plain stand-in that
// translates Lithuanian into English word by word from the seeded word list (Translations in
// seed.json) and leaves other words as they are. A member who uses the app in English (locale
// "eng") is a foreigner; a VIP foreigner gets a message translated (messages/translate) and turns
// a thread's automatic translation on or off (messages/toggletranslate): while on, the other
// member's text messages in it come as translated ones (the text and its translation).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed partial class Member
    {
        /// <summary>
        /// The members whose thread with this member is translated automatically for this member.
        /// </summary>
        public HashSet<int> TranslatedWith { get; } = new HashSet<int>();
    }

    public static partial class Program
    {
        /// <summary>
        /// The app's MessageAttachmentType Translate: Message the text, Attachment its translation.
        /// </summary>
        private const int AttachmentTranslate = 39;

        private static void _MapTranslate(WebApplication app)
        {
            app.MapGet("/messages/translate", (HttpContext context) => _WithMessage(context, (me, message) =>
                _Translates(me) && message.Status != StatusDeleted ? _Translated(message.Text) : null));
            app.MapMethods("/messages/toggletranslate", GetOrPost, (HttpContext context) => _WithMember(context, (me, other) =>
            {
                if (!_Translates(me))
                    return null;
                if (!me.TranslatedWith.Remove(other.Id))
                    me.TranslatedWith.Add(other.Id);
                return string.Empty;
            }));
        }

        private static bool _IsForeigner(Member member)
        {
            return member.Locale == "eng";
        }

        private static bool _Translates(Member member)
        {
            return _IsForeigner(member) && member.IsVip;
        }

        /// <summary>
        /// The other member's text message in a thread the viewer has translated automatically.
        /// </summary>
        private static bool _AutoTranslated(Message message, Member viewer)
        {
            return message.AttachmentType == 0 && message.From != viewer.Id && message.Status != StatusDeleted
                && _Translates(viewer) && viewer.TranslatedWith.Contains(message.From);
        }

        /// <summary>
        /// The text with each word of the word list in English, its first letter's case kept.
        /// </summary>
        private static string _Translated(string text)
        {
            return Regex.Replace(text ?? string.Empty, @"\p{L}+", word =>
            {
                if (!_store.Data.Translations.TryGetValue(word.Value.ToLowerInvariant(), out var english))
                    return word.Value;
                return char.IsUpper(word.Value[0]) ? char.ToUpperInvariant(english[0]) + english.Substring(1) : english;
            });
        }
    }
}
