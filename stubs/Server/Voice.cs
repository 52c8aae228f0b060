// Voice messages (messages/sendaudio, an "audio" file): the server keeps the file under a new name
// and sends an audio message (AttachmentType 30, its Attachment the JSON list of that one name);
// an empty or missing file is refused. The file is served at /audio/{c0}/{c1}/{c2}/{name}, the
// address the app forms from the name (Media.Audio).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        private const int AttachmentAudio = 30;

        /// <summary>
        /// The voice messages' files by name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, byte[]> _AudioFiles = new ConcurrentDictionary<string, byte[]>();

        private static void _MapVoice(WebApplication app)
        {
            app.MapPost("/messages/sendaudio", async (HttpContext context) =>
            {
                var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files.GetFile("audio") : null;
                var data = new MemoryStream();
                if (file != null)
                    await file.CopyToAsync(data);
                return _SendMessage(context, (me, other) =>
                {
                    if (data.Length == 0)
                        return null;
                    var name = Guid.NewGuid().ToString("N");
                    _AudioFiles[name] = data.ToArray();
                    return new Message { Text = string.Empty, AttachmentType = AttachmentAudio, Attachment = JsonSerializer.Serialize(new[] { name }) };
                });
            });
            app.MapGet("/audio/{c0}/{c1}/{c2}/{name}", (string name) =>
                _AudioFiles.TryGetValue(name, out var data) ? Results.File(data, "audio/wav") : Results.NotFound());
        }
    }
}
