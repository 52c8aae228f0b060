// The profile photo's upload: the uploaded photo waits, uncropped, for the member's choice of a
// suggested crop or their own crop, and then takes the photo slot; restore and discard drop it.
// Faces are not recognised here: by this stand-in's rule a portrait photo (taller than wide, as
// its JPEG or PNG header says) has a face and its whole frame is the one suggested crop; any
// other photo has none. The full version's darbai/mobile/trinti2.cfm deletes a slot's photo.
// Verification (verify/photo, verify/confirm) checks a selfie by plain rules too (_VerifyConfirm).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        private const string SuggestionWhole = "whole";
        /// <summary>
        /// The poses the app has pictures of (verify_pose_{sex}_{n}); verify/photo asks them in turn.
        /// </summary>
        private const int VerifyPoses = 3;

        private static void _MapProfilePhotos(WebApplication app)
        {
            // Typed as Func: a lambda returning Task<IResult> would bind as a RequestDelegate, whose
            // result is dropped.
            app.MapPost("/upload/profileupload", (Func<HttpContext, Task<IResult>>)(context => _ProfileUpload(context, false)));
            app.MapPost("/upload/profileuploadcropped", (Func<HttpContext, Task<IResult>>)(context => _ProfileUpload(context, true)));
            app.MapGet("/account/cropphotosuggestions", _CropSuggestions);
            app.MapPost("/account/cropphotosuggestions", _CropSuggestionPicked);
            app.MapGet("/account/SetDefaultPhoto", (HttpContext context) => _Container(context, _User(context), null));
            app.MapGet("/account/restoreprofilephoto", _DiscardUploadedPhoto);
            app.MapGet("/account/discarduncroppedphoto", _DiscardUploadedPhoto);
            app.MapGet("/darbai/mobile/trinti2.cfm", _DeleteProfilePhoto);
            app.MapGet("/verify/photo", (HttpContext context) => _Form(context, me => me.VerifyPose = 1 + (me.VerifyPose % VerifyPoses)));
            app.MapPost("/verify/confirm", (Func<HttpContext, Task<IResult>>)_VerifyConfirm);
        }

        /// <summary>
        /// The verification selfie ("image") against the pose asked: by this stand-in's rule the
        /// face matches when the member has a profile photo and the selfie is a portrait (the
        /// upload's face rule), and the pose when the selfie is at least 500 × 750; both make the
        /// profile photo verified.
        /// </summary>
        private static async Task<IResult> _VerifyConfirm(HttpContext context)
        {
            var me = _User(context);
            if (me == null || !context.Request.HasFormContentType)
                return _Container(context, me, null);
            var file = (await context.Request.ReadFormAsync()).Files.GetFile("image");
            var size = file == null ? null : _ImageSize(file.OpenReadStream());
            lock (_store.Gate)
            {
                var face = size != null && size.Value.Height > size.Value.Width && me.Photos.Count > 0;
                var pose = me.VerifyPose > 0 && size != null && size.Value.Width >= 500 && size.Value.Height >= 750;
                me.PhotoVerified |= face && pose;
                return _Container(context, me, new { FaceMatch = new { Match = face }, PoseMatch = new { Match = pose } });
            }
        }

        /// <summary>
        /// The full version's delete: the member the ident names loses the photo at the position
        /// (indeksas, from 1); the later ones move up.
        /// </summary>
        private static IResult _DeleteProfilePhoto(HttpContext context)
        {
            var me = _store.Identify(null, _Query(context, "ident"));
            if (me == null)
                return _Json("Neprisijungta.");
            lock (_store.Gate)
            {
                if (!int.TryParse(_Query(context, "indeksas"), out var position) || position < 1 || position > me.Photos.Count)
                    return _Json("Nuotrauka nerasta.");
                me.Photos.RemoveAt(position - 1);
            }
            return _Json("Nuotrauka ištrinta.");
        }

        /// <summary>
        /// The "image" file of the form: uncropped, it waits for the crop; cropped, it is the
        /// photo of the slot at once.
        /// </summary>
        private static async Task<IResult> _ProfileUpload(HttpContext context, bool cropped)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            if (!context.Request.HasFormContentType)
                return Results.BadRequest();
            var file = (await context.Request.ReadFormAsync()).Files.GetFile("image");
            if (file == null || _ImageSize(file.OpenReadStream()) == null)
                return _Container(context, me, "Nuotraukos įkelti nepavyko.");

            using var data = new MemoryStream();
            await file.CopyToAsync(data);
            lock (_store.Gate)
            {
                me.UploadedPhoto = data.ToArray();
                if (!int.TryParse(_Query(context, "position"), out var position))
                    position = 1;
                me.UploadedPosition = position;
                if (cropped)
                    _TakeUploadedPhoto(me);
            }

            return _Container(context, me, cropped ? "Profilio nuotrauka išsaugota." : null);
        }

        private static IResult _CropSuggestions(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var suggestions = new List<Dictionary<string, string>>();
            lock (_store.Gate)
            {
                var size = me.UploadedPhoto == null ? null : _ImageSize(new MemoryStream(me.UploadedPhoto));
                if (size != null && size.Value.Height > size.Value.Width)
                    suggestions.Add(new Dictionary<string, string> { [SuggestionWhole] = Convert.ToBase64String(me.UploadedPhoto) });
            }

            return _Container(context, me, suggestions);
        }

        private static IResult _CropSuggestionPicked(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                if (me.UploadedPhoto == null || _Query(context, "key") != SuggestionWhole)
                    return _Container(context, me, "Nuotraukos išsaugoti nepavyko.");
                _TakeUploadedPhoto(me);
            }

            return _Container(context, me, "Profilio nuotrauka išsaugota.");
        }

        private static IResult _DiscardUploadedPhoto(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                me.UploadedPhoto = null;
            }

            return _Container(context, me, null);
        }

        /// <summary>
        /// The uploaded photo, kept under a new name, takes its slot (position 1 is the profile photo);
        /// a slot past the last one adds a photo.
        /// </summary>
        private static void _TakeUploadedPhoto(Member me)
        {
            var prefix = (me.Name + "xx").Substring(0, 2).ToLowerInvariant();
            var name = $"{prefix}{me.Id}u{++_store.PhotoCount}";
            var index = Math.Max(me.UploadedPosition, 1) - 1;
            if (index < me.Photos.Count)
                me.Photos[index] = name;
            else
                me.Photos.Add(name);
            _KeepPhoto(name, me.UploadedPhoto);
            me.UploadedPhoto = null;
        }

        /// <summary>
        /// The width and height in a PNG's or JPEG's header, or null when it is neither.
        /// </summary>
        private static (int Width, int Height)? _ImageSize(Stream stream)
        {
            using var reader = new BinaryReader(stream);
            int Big(int bytes)
            {
                var value = 0;
                for (var i = 0; i < bytes; i++)
                    value = value << 8 | reader.ReadByte();
                return value;
            }

            try
            {
                var head = Big(2);
                if (head == 0x8950)
                {
                    // PNG: the signature, then IHDR's length and type, then width and height.
                    reader.ReadBytes(14);
                    return (Big(4), Big(4));
                }
                if (head != 0xFFD8)
                    return null;
                // JPEG: the segments up to a start of frame (SOF0-SOF15, but DHT, JPG and DAC).
                while (true)
                {
                    var marker = Big(2);
                    var length = Big(2);
                    if (marker >= 0xFFC0 && marker <= 0xFFCF && marker != 0xFFC4 && marker != 0xFFC8 && marker != 0xFFCC)
                    {
                        reader.ReadByte();
                        var height = Big(2);
                        return (Big(2), height);
                    }
                    reader.ReadBytes(length - 2);
                }
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }
    }
}
