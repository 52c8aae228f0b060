using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    /// <summary>
    /// Static wrappers over the messages service routes. Reads are sent as GET and actions as POST
    /// with the values in the address; photos and voice messages are posted as a multipart file.
    /// Every call is logged through Reports.Call, and a response that carries a user refreshes the
    /// signed-in user from it.
    /// </summary>
    public class MessageModel : BaseModel
    {
        #region Send

        /// <summary>
        /// quotedMessageId is sent only when given, so a plain message carries no quote key.
        /// </summary>
        /// <returns>Išsiųsta žinutė</returns>
        public static async Task<GenericContainer<ThreadListItem>> Send(long uid, string message, long? quotedMessageId = null)
        {
            var request = new RouteRequest(
                "messages/send",
                new RouteParams()
                    .Set("id", uid, true)
                    .Set("message", message, true)
                    .Set("quotedMessageId", quotedMessageId, true)
            );

            var url = Router.Service(request, true);

            var result = await Post<GenericContainer<ThreadListItem>>(url);

            Reports.Call(typeof(MessageModel), nameof(Send), url, "Išsiųsti žinutę");

            return _SetUser(result);
        }

        /// <returns>Išsiųsta žinutė su nuotrauka</returns>
        public static async Task<GenericContainer<ThreadListItem>> SendImage(long uid, byte[] data, long? quotedMessageId = null)
        {
            var url = _SendFileUrl("messages/sendimage", uid, quotedMessageId);

            var result = await Post<GenericContainer<ThreadListItem>>(url, "image", data);

            Reports.Call(typeof(MessageModel), nameof(SendImage), url, "Išsiųsti nuotrauką");

            return _SetUser(result);
        }

        /// <returns>Išsiųsta žinutė su nuotrauka</returns>
        public static async Task<GenericContainer<ThreadListItem>> SendImage(long uid, Stream data, long? quotedMessageId = null)
        {
            var url = _SendFileUrl("messages/sendimage", uid, quotedMessageId);

            var result = await Post<GenericContainer<ThreadListItem>>(url, "image", data);

            Reports.Call(typeof(MessageModel), nameof(SendImage), url, "Išsiųsti nuotrauką");

            return _SetUser(result);
        }

        /// <returns>Išsiųsta balso žinutė</returns>
        public static async Task<GenericContainer<ThreadListItem>> SendAudio(long uid, Stream data, long? quotedMessageId = null)
        {
            var url = _SendFileUrl("messages/sendaudio", uid, quotedMessageId);

            var result = await Post<GenericContainer<ThreadListItem>>(url, "audio", data);

            Reports.Call(typeof(MessageModel), nameof(SendAudio), url, "Išsiųsti balso žinutę");

            return _SetUser(result);
        }

        /// <summary>
        /// The GIF is sent by its Giphy id with the size the picker showed it at.
        /// </summary>
        /// <returns>Išsiųsta žinutė su GIF</returns>
        public static async Task<GenericContainer<ThreadListItem>> SendGiphy(long uid, string id, int width, int height, long? quotedMessageId = null)
        {
            var request = new RouteRequest(
                "messages/giphy",
                new RouteParams()
                    .Set("id", uid, true)
                    .Set("giphyId", id, true)
                    .Set("width", width, true)
                    .Set("height", height, true)
                    .Set("quotedMessageId", quotedMessageId, true)
            );

            var url = Router.Service(request, true);

            var result = await Post<GenericContainer<ThreadListItem>>(url);

            Reports.Call(typeof(MessageModel), nameof(SendGiphy), url, "Išsiųsti GIF");

            return _SetUser(result);
        }

        /// <summary>
        /// A sticker is identified by its pack and name numbers, as in the gallery and news feed
        /// sticker comments.
        /// </summary>
        /// <returns>Išsiųsta žinutė lipniukas</returns>
        public static async Task<GenericContainer<ThreadListItem>> SendSticker(long uid, long pack, long name, long? quotedMessageId = null)
        {
            var request = new RouteRequest(
                "messages/emotion",
                new RouteParams()
                    .Set("id", uid, true)
                    .Set("pack", pack, true)
                    .Set("name", name, true)
                    .Set("quotedMessageId", quotedMessageId, true)
            );

            var url = Router.Service(request, true);

            var result = await Post<GenericContainer<ThreadListItem>>(url);

            Reports.Call(typeof(MessageModel), nameof(SendSticker), url, "Išsiųsti lipniuką");

            return _SetUser(result);
        }

        private static string _SendFileUrl(string path, long uid, long? quotedMessageId)
        {
            // The file travels in the multipart body; the recipient and the quote stay in the
            // address.
            var request = new RouteRequest(
                path,
                new RouteParams()
                    .Set("id", uid, true)
                    .Set("quotedMessageId", quotedMessageId, true)
            );

            return Router.Service(request, true);
        }

        #endregion

        #region Thread

        /// <summary>
        /// isNotification is true when the message is fetched for a notification or a list, and
        /// false when the open conversation fetches it to show.
        /// </summary>
        /// <returns>Viena žinutė</returns>
        public static async Task<GenericContainer<ThreadListItem>> Message(string messageId, long threadId, bool isNotification = true)
        {
            var request = new RouteRequest(
                "messages/message",
                new RouteParams()
                    .Set("id", messageId, true)
                    .Set("threadId", threadId, true)
                    .Set("notification", isNotification, true)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<ThreadListItem>>(url);

            Reports.Call(typeof(MessageModel), nameof(Message), url, "Gauti žinutę");

            return _SetUser(result);
        }

        /// <returns>Žinutės tekstas arba null, kai jo gauti nepavyko</returns>
        public static async Task<string> Text(long threadId, long messageId)
        {
            var request = new RouteRequest(
                "messages/text",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("id", messageId, true)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), nameof(Text), url, "Gauti žinutės tekstą");

            return _SetUser(result)?.Data;
        }

        /// <returns>Išsaugotas žinutės tekstas arba null, kai koreguoti nepavyko</returns>
        public static async Task<string> Edit(long threadId, long messageId, string text)
        {
            var request = new RouteRequest(
                "messages/edit",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("id", messageId, true)
                    .Set("text", text, true)
            );

            var url = Router.Service(request, true);

            var result = await Post<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), nameof(Edit), url, "Koreguoti žinutę");

            return _SetUser(result)?.Data;
        }

        public static async Task<GenericContainer<string>> Delete(long threadId, long messageId, long otherUserId)
        {
            var request = new RouteRequest(
                "messages/delete",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("id", messageId, true)
                    .Set("userId", otherUserId, true)
            );

            return await _Action(request, nameof(Delete), "Ištrinti žinutę");
        }

        public static async Task<GenericContainer<string>> Like(long threadId, long messageId)
        {
            var request = new RouteRequest(
                "messages/like",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("id", messageId, true)
            );

            return await _Action(request, nameof(Like), "Pamėgti žinutę");
        }

        public static async Task<GenericContainer<string>> RemoveLike(long threadId, long messageId)
        {
            var request = new RouteRequest(
                "messages/removelike",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("id", messageId, true)
            );

            return await _Action(request, nameof(RemoveLike), "Atšaukti žinutės pamėgimą");
        }

        /// <returns>Data – išverstas žinutės tekstas</returns>
        public static async Task<GenericContainer<string>> TranslateMessage(long threadId, long messageId)
        {
            var request = new RouteRequest(
                "messages/translate",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("id", messageId, true)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), nameof(TranslateMessage), url, "Išversti žinutę");

            return _SetUser(result);
        }

        /// <summary>
        /// Turns automatic translation of the conversation with memberId on or off; the server
        /// keeps the state, so calling it again reverses the previous call.
        /// </summary>
        public static async Task<GenericContainer<string>> ToggleTranslateMessage(long memberId)
        {
            var request = new RouteRequest(
                "messages/toggletranslate",
                new RouteParams()
                    .Set("id", memberId, true)
            );

            return await _Action(request, nameof(ToggleTranslateMessage), "Perjungti žinučių vertimą");
        }

        /// <summary>
        /// Tells the server the user is typing to memberId, so the other member gets a typing
        /// event.
        /// </summary>
        public static async Task<GenericContainer<string>> Typing(long memberId)
        {
            var request = new RouteRequest(
                "messages/typing",
                new RouteParams()
                    .Set("id", memberId, true)
            );

            return await _Action(request, nameof(Typing), "Rašo žinutę");
        }

        public static async Task<GenericContainer<string>> MarkConversationAsSeen(long uid, long threadId)
        {
            var request = new RouteRequest(
                "messages/seen",
                new RouteParams()
                    .Set("id", uid, true)
                    .Set("threadId", threadId, true)
            );

            return await _Action(request, nameof(MarkConversationAsSeen), "Pažymėti susirašinėjimą perskaitytu");
        }

        /// <returns>Pokalbio santrauka (AttachmentType -1)</returns>
        public static async Task<GenericContainer<ThreadListItem>> Summary(long userId)
        {
            var request = new RouteRequest(
                "messages/summary",
                new RouteParams()
                    .Set("id", userId, true)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<ThreadListItem>>(url);

            Reports.Call(typeof(MessageModel), nameof(Summary), url, "Pokalbio santrauka");

            return _SetUser(result);
        }

        public static async Task<GenericContainer<string>> RateSummary(long userId, string text)
        {
            var request = new RouteRequest(
                "messages/ratesummary",
                new RouteParams()
                    .Set("id", userId, true)
                    .Set("text", text, true)
            );

            return await _Action(request, nameof(RateSummary), "Įvertinti pokalbio santrauką");
        }

        /// <summary>
        /// The rating is sent as its integer value (Good 0, Neutral 1, Bad 2).
        /// </summary>
        public static async Task<GenericContainer<string>> RateConversation(long userId, long threadId, long messageId, ConversationRating rating)
        {
            var request = new RouteRequest(
                "messages/rateconversation",
                new RouteParams()
                    .Set("id", userId, true)
                    .Set("threadId", threadId, true)
                    .Set("messageId", messageId, true)
                    .Set("rating", (int) rating, true)
            );

            return await _Action(request, nameof(RateConversation), "Įvertinti pokalbį");
        }

        public static async Task<GenericContainer<string>> ReportWrongProfanityAssesment(long threadId, long messageId)
        {
            var request = new RouteRequest(
                "messages/reportprofanity",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("id", messageId, true)
            );

            return await _Action(request, nameof(ReportWrongProfanityAssesment), "Pranešti apie klaidingą įvertinimą");
        }

        /// <returns>Šypsenėlių arba lipniukų katalogas; categoryId null – kategorijų sąrašas</returns>
        public static async Task<GenericContainer<SmileItem>> Smiles(long? categoryId = null)
        {
            var request = new RouteRequest(
                "messages/smiles",
                new RouteParams()
                    .Set("id", categoryId, true)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<SmileItem>>(url);

            Reports.Call(typeof(MessageModel), nameof(Smiles), url, "Šypsenėlės");

            return _SetUser(result);
        }

        #endregion

        #region Conversations

        public static async Task<GenericContainer<string>> Hide(long threadId)
        {
            var request = new RouteRequest(
                "messages/hide",
                new RouteParams()
                    .Set("threadId", threadId, true)
            );

            return await _Action(request, nameof(Hide), "Slėpti susirašinėjimą");
        }

        public static async Task<GenericContainer<string>> Remove(long threadId)
        {
            var request = new RouteRequest(
                "messages/remove",
                new RouteParams()
                    .Set("threadId", threadId, true)
            );

            return await _Action(request, nameof(Remove), "Trinti susirašinėjimą");
        }

        /// <summary>
        /// The ids are sent as one "ids" entry each, for example ids=1&amp;ids=2.
        /// </summary>
        public static async Task<GenericContainer<string>> HideMany(List<long> threadIds)
        {
            var request = new RouteRequest(
                "messages/hidemany",
                new RouteParams()
                    .Set("ids", threadIds, true)
            );

            return await _Action(request, nameof(HideMany), "Slėpti susirašinėjimus");
        }

        public static async Task<GenericContainer<string>> RemoveMany(List<long> threadIds)
        {
            var request = new RouteRequest(
                "messages/removemany",
                new RouteParams()
                    .Set("ids", threadIds, true)
            );

            return await _Action(request, nameof(RemoveMany), "Trinti susirašinėjimus");
        }

        /// <summary>
        /// Data holds the id of the conversation with memberId; 0 means there is none yet.
        /// </summary>
        /// <returns>Susirašinėjimo id arba null, kai jo gauti nepavyko</returns>
        public static async Task<long?> GetThreadId(long memberId)
        {
            var request = new RouteRequest(
                "messages/threadid",
                new RouteParams()
                    .Set("id", memberId, true)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), nameof(GetThreadId), url, "Susirašinėjimo id");

            // A missing or non-numeric answer reads as a failure, not as "no conversation".
            if (long.TryParse(_SetUser(result)?.Data, out var threadId))
            {
                return threadId;
            }

            return null;
        }

        /// <summary>
        /// The message filter is copied into the request, so the caller's parameters are not
        /// changed.
        /// </summary>
        /// <returns>Data – naujausio susirašinėjimo id</returns>
        public static async Task<GenericContainer<string>> NewestThreadId(RouteParams filter)
        {
            var request = new RouteRequest(
                "messages/newestthreadid",
                _Copy(filter)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), nameof(NewestThreadId), url, "Naujausio susirašinėjimo id");

            return _SetUser(result);
        }

        /// <returns>Ar galima rašyti nariui; null, kai atsakymo gauti nepavyko</returns>
        public static async Task<PreWriteCheckupResponse> PreWriteCheckup(long memberId)
        {
            var request = new RouteRequest(
                "messages/prewritecheckup",
                new RouteParams()
                    .Set("id", memberId, true)
            );

            var url = Router.Service(request, true);

            // The answer is the bare response object, not wrapped in a container.
            var result = await Get<PreWriteCheckupResponse>(url);

            Reports.Call(typeof(MessageModel), nameof(PreWriteCheckup), url, "Ar galima rašyti žinutę");

            return result;
        }

        /// <returns>Data – pirmos žinutės idėja</returns>
        public static async Task<GenericContainer<string>> FirstMessageSuggestion(long memberId)
        {
            var request = new RouteRequest(
                "messages/firstmessagesuggestion",
                new RouteParams()
                    .Set("id", memberId, true)
            );

            var url = Router.Service(request, true);

            var result = await Get<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), nameof(FirstMessageSuggestion), url, "Pirmos žinutės idėja");

            return _SetUser(result);
        }

        /// <summary>
        /// Ends the conversation for the given reason, sent as its integer value. Data holds the
        /// id the popup hands on.
        /// </summary>
        /// <returns>Naujas id arba null, kai nepavyko</returns>
        public static async Task<int?> DontWantToCommunicate(long threadId, DontWantToCommunicateType type)
        {
            var request = new RouteRequest(
                "messages/dontwanttocommunicate",
                new RouteParams()
                    .Set("threadId", threadId, true)
                    .Set("type", (int) type, true)
            );

            var result = await _Action(request, nameof(DontWantToCommunicate), "Nenoriu bendrauti");

            if (int.TryParse(result?.Data, out var id))
            {
                return id;
            }

            return null;
        }

        public static async Task<GenericContainer<string>> DontWantToCommunicateProfile(long memberId)
        {
            var request = new RouteRequest(
                "messages/dontwanttocommunicateprofile",
                new RouteParams()
                    .Set("id", memberId, true)
            );

            return await _Action(request, nameof(DontWantToCommunicateProfile), "Nenoriu bendrauti (anketa)");
        }

        #endregion

        #region Cards

        public static async Task<GenericContainer<string>> HideVipBanner()
        {
            return await _Action(new RouteRequest("messages/hidevipbanner"), nameof(HideVipBanner), "Slėpti VIP reklamą");
        }

        public static async Task<GenericContainer<string>> HideEroClub()
        {
            return await _Action(new RouteRequest("messages/hideeroclub"), nameof(HideEroClub), "Slėpti klubo žinutę");
        }

        public static async Task<GenericContainer<string>> HideCustomSuggestion()
        {
            return await _Action(new RouteRequest("messages/hidecustomsuggestion"), nameof(HideCustomSuggestion), "Slėpti pasiūlymą");
        }

        /// <summary>
        /// Turns the server-side message filter off; the saved local filter is reset by the
        /// callers.
        /// </summary>
        public static async Task<GenericContainer<string>> TurnOffFilter()
        {
            return await _Action(new RouteRequest("messages/turnofffilter"), nameof(TurnOffFilter), "Išjungti žinučių filtrą");
        }

        #endregion

        #region Game

        /// <summary>
        /// Answers the current quickie card and returns the next cards under the message filter;
        /// an empty list means the game is over. The answer is sent as its integer value.
        /// </summary>
        /// <returns>Kitos kortelės</returns>
        public static async Task<GenericContainer<List<ThreadListItem>>> GameNext(long userId, long threadId, MessagesGameResponseType type, RouteParams filter)
        {
            var request = new RouteRequest(
                "messages/gamenext",
                _Copy(filter)
                    .Set("id", userId, true)
                    .Set("threadId", threadId, true)
                    .Set("response", (int) type, true)
            );

            var url = Router.Service(request, true);

            var result = await Post<GenericContainer<List<ThreadListItem>>>(url);

            Reports.Call(typeof(MessageModel), nameof(GameNext), url, "Greitukas - atsakymas");

            return _SetUser(result);
        }

        /// <summary>
        /// The callers read the flags without a null check, so a failed request gives an object
        /// with both flags off instead of null.
        /// </summary>
        public static async Task<MessageGameHelpInfo> GetGameHelpInfo()
        {
            var url = Router.Service(new RouteRequest("messages/gamehelpinfo"), true);

            var result = await Get<MessageGameHelpInfo>(url);

            Reports.Call(typeof(MessageModel), nameof(GetGameHelpInfo), url, "Greitukas - pagalba");

            return result ?? new MessageGameHelpInfo();
        }

        #endregion

        private static async Task<GenericContainer<string>> _Action(RouteRequest request, string name, string description)
        {
            var url = Router.Service(request, true);

            var result = await Post<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), name, url, description);

            return _SetUser(result);
        }

        private static RouteParams _Copy(RouteParams filter)
        {
            var result = new RouteParams();

            if (filter == null)
            {
                return result;
            }

            foreach (var item in filter)
            {
                result.Add(item);
            }

            return result;
        }

        private static GenericContainer<T> _SetUser<T>(GenericContainer<T> result)
        {
            // A null result or a response without a user leaves the stored user untouched.
            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }
    }
}
