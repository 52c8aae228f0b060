// Stand-in for the device's build of Xamarin.Essentials: the host's data folder and the files
// that Preferences and SecureStorage keep their values in.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The host's data folder: the HOST_DATA_DIR environment variable, else "common-host" under
    /// the user's local application data folder, else under the temp folder. It is read on each
    /// use, so a test can point it at a folder of its own.
    /// </summary>
    internal static class HostData
    {
        public const string DataDirVariable = "HOST_DATA_DIR";

        public static string Directory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable(DataDirVariable);
                if (string.IsNullOrEmpty(dir))
                {
                    var home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    dir = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "common-host");
                }

                System.IO.Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string SubDirectory(string name)
        {
            var dir = Path.Combine(Directory, name);
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>
    /// Named containers of key/value pairs kept in one JSON file of the data folder
    /// ({ "container": { "key": value } }); the container "" is the default one. Every change
    /// rewrites the file; the file is read again whenever the data folder changes.
    /// </summary>
    internal sealed class HostStore
    {
        /// <summary>
        /// Strings that look like dates stay strings.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private readonly string _fileName;
        private readonly object _lock = new object();
        private string _path;
        private Dictionary<string, Dictionary<string, JToken>> _data;

        public HostStore(string fileName)
        {
            _fileName = fileName;
        }

        public JToken Get(string container, string key)
        {
            lock (_lock)
            {
                return _Load().TryGetValue(container ?? string.Empty, out var values) && values.TryGetValue(key, out var value) ? value : null;
            }
        }

        public void Set(string container, string key, JToken value)
        {
            lock (_lock)
            {
                var data = _Load();
                container = container ?? string.Empty;
                if (!data.TryGetValue(container, out var values))
                {
                    values = new Dictionary<string, JToken>();
                    data[container] = values;
                }

                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }

                _Save(data);
            }
        }

        private Dictionary<string, Dictionary<string, JToken>> _Load()
        {
            var path = Path.Combine(HostData.Directory, _fileName);
            if (_data == null || _path != path)
            {
                _path = path;
                _data = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, JToken>>>(File.ReadAllText(path), Settings)
                    : null;
                _data = _data ?? new Dictionary<string, Dictionary<string, JToken>>();
            }

            return _data;
        }

        private void _Save(Dictionary<string, Dictionary<string, JToken>> data)
        {
            var tmp = _path + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(data, Formatting.Indented));
            if (File.Exists(_path))
            {
                File.Replace(tmp, _path, null);
            }
            else
            {
                File.Move(tmp, _path);
            }
        }
    }
}
