/*
 * Reacts to a CometMessage by invalidating cached data and flagging pages to reload, according to
 * its MessageType. The checks are independent ifs, so one type can match several blocks: "message"
 * first drops the message caches and then refreshes the open thread. Cache drops run only when
 * Settings.IsDbCacheEnabled, while the PropertyStorage reload flags are set regardless. The
 * internal Connectivity class supplies the network check used before a message is fetched.
 */
using Common.DataModels;
using Common.Models;
using Common.Models.Db;
using Common.Models.Service;
using Common.Pages.Friendship;
using Common.Pages.Stats;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Helpers
{
    public static class CometCallbackDataHelper
    {
        public static async Task Callback(this CometMessage obj, INavigation navigation, string key = null)
        {
            if (obj == null) 
                return;

            //Dont want to communicate
            if (obj.MessageType == "dontwanttocommunicate")
            {
                // A "dontwanttocommunicate" message continues only when the key names its sender.
                // For example, SenderId 42 needs the key "message42", and with the default null
                // key the method always returns here.
                if (key != $"message{obj.SenderId}")
                    return;
            }
            
            //Message is blocked
            if (obj.MessageType == "messageblock" || obj.MessageType == "reload")
            {
                return;
            }
            
            //Watch
            if (obj.MessageType == "watch")
            {
                if (Settings.IsDbCacheEnabled)
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.StatsWatcher);
                
                PropertyStorage.SetShouldReloadPage(typeof(WatchersPage));
            }
            
            //Message
            if (obj.MessageType == "message" || obj.MessageType == "gift")
            {
                if (Settings.IsDbCacheEnabled)
                {
                    // Message and gift events invalidate all message list caches and the gallery
                    // cache, then only the profile entry cached for this sender.
                    await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
                    {
                        RouterRequestCacheKey.MessageAll,
                        RouterRequestCacheKey.MessageUnread,
                        RouterRequestCacheKey.MessageImportant,
                        RouterRequestCacheKey.GalleryRequest
                    });

                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageProfile, obj.SenderId);
                }
            }

            //Profile wall post io vote
            if (obj.MessageType == "vote" || obj.MessageType == "like") 
            {
                if (Settings.IsDbCacheEnabled)
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.StatsVoting);
                
                PropertyStorage.SetShouldReloadPage(typeof(VotingPage));
            }
            
            if (obj.MessageType == "comment") 
            {
                if (Settings.IsDbCacheEnabled)
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Comment);

                PropertyStorage.SetShouldReloadPage(typeof(CommentsPage));
            }
            
            if (obj.MessageType == "friendinvite")
            {
                if (Settings.IsDbCacheEnabled)
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipInvite);

                PropertyStorage.SetShouldReloadPage(typeof(InvitesPage));
            }

            //Update Thread
            if (obj.MessageType == "message")
            {
                // The thread refresh needs a non-empty message id and a thread id that parses as a
                // long. Any missing or non-numeric value ends the callback without further work.
                var messageId = obj.MessageId();
                if (string.IsNullOrEmpty(messageId))
                    return;

                var threadId = obj.ThreadId();
                if (string.IsNullOrEmpty(threadId))
                    return;

                if (!long.TryParse(threadId, out var id))
                    return;

                // The message is fetched only when ThreadCallbackDataHelper.Validate accepts the
                // current navigation and the device is online. A null result is ignored; otherwise
                // its Data is passed on with false as the third argument.
                if (ThreadCallbackDataHelper.Validate(navigation))
                {
                    if (!Connectivity.IsConnected)
                        return;

                    var thread = await MessageModel.Message(messageId, id);
                    if(thread == null)
                        return;
                    
                    await ThreadCallbackDataHelper.Callback(thread.Data, navigation, false);
                }
            }
        }
    }

    internal static class Connectivity
    {
        public static bool IsConnectionLost;
        /// <summary>
        /// Only full Internet access counts as connected, so NetworkAccess values such as
        /// ConstrainedInternet, Local or None make this false.
        /// </summary>
        public static bool IsConnected => Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
    }
}
