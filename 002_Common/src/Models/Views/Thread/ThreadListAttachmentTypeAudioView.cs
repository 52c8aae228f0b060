/*
 * Renders an audio attachment as a vertical stack of players. The attachment is parsed as a JSON
 * list of strings, and each string is mapped through Media.Audio to a URL. One AudioPlayerView is
 * added per URL, each sharing the long-press and double-tap callbacks and the text colour chosen
 * by isMe.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Newtonsoft.Json;
using Xamarin.Forms;

using Common.DataModels;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
	internal class ThreadListAttachmentTypeAudioView: BaseThreadListView
	{
		public ThreadListAttachmentTypeAudioView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) : base(isMe, quoted, false)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeAudioView), nameof(ThreadListAttachmentTypeAudioView), "item == null");
            if (item == null) { return; }

            if (string.IsNullOrEmpty(item.Attachment)) { return; }
        
            List<string> audios = JsonConvert.DeserializeObject<List<string>>(item.Attachment);
            if (audios != null)
            {
                List<string> urls = audios.Select(Media.Audio).ToList();
                

                StackLayout layout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, };
                // An empty list still produces an empty layout that becomes Content. Only a null
                // parse result leaves Content unset.
                if (urls.Any())
                {
                    foreach (var url in urls)
                    {
                        layout.Children.Add(new AudioPlayerView(url, longPressedCallback, doubleClickCallback, CellTextColor(isMe)));
                    }
                }
                        

                Content = layout;
            }
        }
	}
}
