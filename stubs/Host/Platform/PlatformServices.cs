// Stands in for Xamarin.Forms' Android platform services (what Forms.Init installs on a phone):
// main-thread dispatch and timers through the host's main loop, named sizes and colours, hashing,
// streams, the isolated store, and the Android runtime platform name.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    /// <summary>
    /// Answers Xamarin.Forms' platform queries for the host: main-thread checks and posted actions
    /// go through the MainLoop, timers tick on thread-pool Timers but post their callbacks quietly
    /// to that loop, and the isolated store keeps its files under the data folder's isolated
    /// directory.
    /// </summary>
    public sealed class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        private readonly MainLoop _loop;
        private readonly string _dataFolder;

        public PlatformServices(MainLoop loop, string dataFolder)
        {
            _loop = loop;
            _dataFolder = dataFolder;
        }

        public bool IsInvokeRequired => !_loop.IsMainThread;

        /// <summary>
        /// Fixed at Light, where Android's theme follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new HostTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public string GetMD5Hash(string input) => GetHash(input);

        /// <summary>
        /// Android's font sizes in scaled points.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return useOldSizes ? 9 : 10;
                case NamedSize.Small: return useOldSizes ? 12 : 14;
                case NamedSize.Medium: return useOldSizes ? 14 : 17;
                case NamedSize.Large: return useOldSizes ? 18 : 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore(Path.Combine(_dataFolder, "isolated"));

        /// <summary>
        /// Only prints the address, where Android opens it through an intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("host: open " + uri);

        /// <summary>
        /// The callback runs on the main loop every interval until it returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var running = 0;
            timer = new Timer(_ =>
            {
                // A tick is skipped while the previous one still waits on the loop.
                if (Interlocked.Exchange(ref running, 1) == 1)
                    return;
                _loop.PostQuiet(() =>
                {
                    var again = false;
                    try { again = callback(); }
                    finally
                    {
                        if (!again)
                            timer.Dispose();
                        Volatile.Write(ref running, 0);
                    }
                });
            }, null, interval, interval);
        }

        public void QuitApplication()
        {
            Console.WriteLine("host: the app quit");
            Environment.Exit(0);
        }

        /// <summary>
        /// No native controls here: every view asks for its requested size, or a line of text.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Android measures the native view; here a view without a request gets a width of at
            // most 100 and a height of 40, so a width constraint of 360 gives 100x40.
            var width = view.WidthRequest >= 0 ? view.WidthRequest : Math.Min(widthConstraint, 100);
            var height = view.HeightRequest >= 0 ? view.HeightRequest : 40;
            return new SizeRequest(new Size(width, height));
        }

        private sealed class IsolatedStore : IIsolatedStorageFile
        {
            private readonly string _root;

            public IsolatedStore(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            private string _Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(_Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(_Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(_Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
                Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(_Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(File.Open(_Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(File.Open(_Full(path), mode, access, share));
        }
    }
}
