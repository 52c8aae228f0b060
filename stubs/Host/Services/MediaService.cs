// Stands in for the Android head's IMediaService: a saved image goes to the data folder's
// Pictures folder instead of the phone's gallery; the result is the file's path.
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Services;

namespace Host.Services
{
    public class MediaService : IMediaService
    {
        public async Task<string> Save(byte[] image)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Pictures");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}.jpg");
            await File.WriteAllBytesAsync(path, image);
            return path;
        }
    }
}
