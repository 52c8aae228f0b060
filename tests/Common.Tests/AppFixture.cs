using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Common.Extensions;
using Common.Helpers;
using Common.Helpers.HttpClient;
using Common.Models.Locale;
using Host;
using Host.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Xamarin.Forms' platform and App.Instance are once per process: every test of the app runs
    /// in this collection, one at a time and apart from the other collections.
    /// </summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// The app as the host joins it: the server stand-in started in-process on a free port, a
    /// Phone on a thread of its own (the main loop), the head's services, then App.Instance and
    /// its start. Tests drive it through the Phone's touches and read the screen's text.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private readonly Thread _thread;
        private volatile bool _stopped;

        public WebApplication Server { get; }

        public string ServerUrl { get; }

        /// <summary>
        /// The path and query of each request the server got, in order.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public Phone Phone { get; private set; }

        public AppFixture()
        {
            ServerUrl = "http://127.0.0.1:" + FreePort();
            Server = global::Server.Program.Build(new[] { "--urls", ServerUrl });
            Server.Use(async (context, next) =>
            {
                Requests.Enqueue(context.Request.Path + context.Request.QueryString);
                await next();
            });
            Server.StartAsync().GetAwaiter().GetResult();

            Environment.SetEnvironmentVariable(StringHelpers.ServerUrlVariable, ServerUrl);
            Environment.SetEnvironmentVariable(Phone.DataFolderVariable, Path.Combine(Path.GetTempPath(), "common-app-tests-" + Guid.NewGuid().ToString("N")));

            using var ready = new ManualResetEventSlim();
            _thread = new Thread(() =>
            {
                Phone = new Phone();
                HeadServices.Register();
                ready.Set();
                while (!_stopped)
                    Phone.Loop.RunOnce(20);
            }) { IsBackground = true, Name = "main" };
            _thread.Start();
            ready.Wait();

            // Program.Main's loader: MainActivity's LoadApplication(App.Instance).
            var load = typeof(Program).GetMethod("_LoadApplication", BindingFlags.NonPublic | BindingFlags.Static);
            Run(() =>
            {
                Assert.True(Xamarin.Essentials.MainThread.IsMainThread, "Essentials' main thread is not the phone's main loop");
                Phone.Start(() => (Application)load.Invoke(null, null));
                Phone.Settle();
            });
            StartScreen = Show();
        }

        /// <summary>
        /// The screen once the app had started on an empty data folder.
        /// </summary>
        public string StartScreen { get; }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs the action on the main thread and waits for it; its exception comes back here.
        /// </summary>
        public T Run<T>(Func<T> action)
        {
            if (Phone.Loop.IsMainThread)
                return action();

            T result = default;
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Phone.Loop.Post(_ =>
            {
                try { result = action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            }, null);
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the main loop did not finish the action");
            error?.Throw();
            return result;
        }

        public void Run(Action action) => Run(() => { action(); return 0; });

        /// <summary>
        /// On the main thread: runs the main loop until the task ends; its result.
        /// </summary>
        public T Await<T>(System.Threading.Tasks.Task<T> task)
        {
            Await((System.Threading.Tasks.Task)task);
            return task.Result;
        }

        public void Await(System.Threading.Tasks.Task task)
        {
            var clock = Stopwatch.StartNew();
            while (!task.IsCompleted)
            {
                if (clock.ElapsedMilliseconds > 30000)
                    throw new TimeoutException("the app's task did not end");
                Phone.Loop.RunOnce(20);
            }
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The screen as the host prints it.
        /// </summary>
        public string Show() => Run(() =>
        {
            var text = new StringWriter();
            Phone.Screen.Print(text, Phone.Dialogs);
            return text.ToString();
        });

        /// <summary>
        /// Runs the main loop until the screen shows the text; the screen then.
        /// </summary>
        public string WaitFor(string text, int timeoutMs = 10000)
        {
            var clock = Stopwatch.StartNew();
            string screen;
            while (!(screen = Show()).Contains(text))
            {
                if (clock.ElapsedMilliseconds > timeoutMs)
                    throw new Xunit.Sdk.XunitException($"the screen did not show {text}:\n{screen}");
                Run(() => Phone.Settle(100));
            }
            return screen;
        }

        /// <summary>
        /// Taps the first line of the screen that has the text, then lets the app settle.
        /// </summary>
        public string Tap(string text) => _Act(text, target => Phone.Tap(target));

        /// <summary>
        /// Taps the list cell (an "item" line) that holds the label with the text, then lets the
        /// app settle.
        /// </summary>
        public string TapItem(string label) => Run(() =>
        {
            var lines = Show().Split('\n').ToList();
            var item = lines.Take(lines.FindIndex(x => x.Contains($"label \"{label}\""))).Last(x => x.Contains("* item"));
            Phone.Tap(Phone.Screen.Target(int.Parse(item.Substring(0, 3).Trim())));
            Phone.Settle();
            return Show();
        });

        /// <summary>
        /// Types the value into the first entry line of the screen that has the text.
        /// </summary>
        public string Type(string text, string value) => _Act(text, target => Phone.Type(target, value));

        /// <summary>
        /// The user follows a link in the web view on screen (`go`); the screen once it settled.
        /// </summary>
        public string Go(string url) => _Act("webview", target => Phone.Go((WebView)target, url));

        /// <summary>
        /// The server's answer to a GET with the member's identity cookies, outside the app.
        /// </summary>
        public string GetWithCookies(string path, string id, string ident)
        {
            using var http = new System.Net.Http.HttpClient();
            using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, ServerUrl + path);
            request.Headers.Add("Cookie", $"CI={id}; IDENT={ident}");
            return http.Send(request).Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Another member (a second phone) signs in outside the app: the session's ident.
        /// </summary>
        public string IdentOf(string email, string password)
        {
            using var http = new System.Net.Http.HttpClient();
            var answer = http.GetStringAsync($"{ServerUrl}/account/login?email={email}&password={password}").GetAwaiter().GetResult();
            return System.Text.Json.JsonDocument.Parse(answer).RootElement.GetProperty("Ident").GetString();
        }

        /// <summary>
        /// What the app prints (toasts, the Share stand-in) while the action runs and settles.
        /// </summary>
        public string Printed(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
                Run(() => Phone.Settle(500));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// In BlockMemberPopup's report reasons: picks the reason, goes on (the button takes one
        /// tap a second) and explains; the requests from here on are what "Pranešti" sends.
        /// </summary>
        public void Explain(string reason, string explanation)
        {
            Tap($"button \"{reason}\"");
            Run(() => Phone.Loop.RunFor(1100));
            Tap("button \"Toliau\"");
            Type("entry", explanation);
            Requests.Clear();
        }

        /// <summary>
        /// A long press on the first line of the screen that has the text.
        /// </summary>
        public string Hold(string text) => _Act(text, target => ((MR.Gestures.IGestureAwareElement)target).RaiseLongPressing());

        /// <summary>
        /// Both members delete their thread (member id with member other; the other's ident, else
        /// the signed-in member's), so the next tests find the seeded threads only.
        /// </summary>
        public void Forget(string ident, string id, string other, string otherIdent = null)
        {
            var thread = System.Text.Json.JsonDocument.Parse(GetWithCookies("/messages/threadid?id=" + other, id, ident)).RootElement.GetProperty("Data").GetString();
            GetWithCookies("/messages/remove?threadId=" + thread, id, ident);
            GetWithCookies("/messages/remove?threadId=" + thread, other, otherIdent ?? Models.Auth.Ident);
        }

        public string Answer(string text) => Run(() =>
        {
            Assert.True(Phone.Dialogs.Answer(text), "no dialog to answer " + text);
            Phone.Settle();
            return Show();
        });

        private string _Act(string text, Action<object> act) => Run(() =>
        {
            var screen = Show();
            var line = screen.Split('\n').FirstOrDefault(x => x.Contains(text));
            Assert.True(line != null, $"no line with {text}:\n{screen}");
            act(Phone.Screen.Target(int.Parse(line.Substring(0, 3).Trim())));
            Phone.Settle();
            return Show();
        });

        /// <summary>
        /// Nobody signed in, the WelcomePage on screen in the default language: the precondition
        /// of the guest jobs.
        /// </summary>
        public string SignedOut()
        {
            Run(() =>
            {
                // A member signed in logs out as the app does; a guest keeps no cookies.
                if (Models.Auth.IsAuthenticated)
                    Await(App.Disconnect());
                DependencyService.Get<HttpClientService>().Reset();
                Translation.SetLocale(Translation.LocaleDefault);
                Await(App.Instance.MainPage.Navigation.CloseAllPopupAsync());
                App.Instance.DisplayAuthPage();
                Phone.Settle();
            });
            return WaitFor("== WelcomePage");
        }

        /// <summary>
        /// Signs in from the WelcomePage with the login form, as the user does; the MainPage then.
        /// </summary>
        public string SignedIn(string email, string password)
        {
            // The rate-app ask is put off a week, as after "Priminti vėliau"; its own test asks it.
            Models.PropertyStorage.RateAppRequestNextOccurrence = DateTime.UtcNow.AddDays(7);
            // The location a test before gave the phone, which every request carries, is dropped.
            Models.PropertyStorage.GeolocationLat = null;
            // The members other tests signed in are offline again, as minutes later.
            foreach (var member in Server.Services.GetRequiredService<global::Server.Store>().Data.Members)
                member.LastCall = default;
            Login(email, password);
            // A popup the first tab opens (new cards, a promotion) is closed, as the user would.
            var clock = Stopwatch.StartNew();
            while (!Show().Contains("== MainPage") && clock.ElapsedMilliseconds < 10000)
                Run(() =>
                {
                    Phone.Settle(100);
                    Await(App.Instance.MainPage.Navigation.CloseAllPopupAsync());
                });
            Run(() =>
            {
                Phone.Settle();
                Await(App.Instance.MainPage.Navigation.CloseAllPopupAsync());
                Phone.Settle();
            });
            return WaitFor("== MainPage");
        }

        /// <summary>
        /// From the WelcomePage, the login form filled and sent; the screen then.
        /// </summary>
        public string Login(string email, string password)
        {
            SignedOut();
            Tap("button \"Prisijungti\"");
            Type("entry \"El. paštas\"", email);
            Type("entry \"Slaptažodis\"", password);
            return Tap("button \"Prisijungti\"");
        }

        public void Dispose()
        {
            _stopped = true;
            _thread.Join(5000);
            Server.StopAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable(StringHelpers.ServerUrlVariable, null);
            try
            {
                Directory.Delete(Phone.DataFolder, true);
            }
            catch (IOException)
            {
                // A file the app still holds open stays behind in the temp folder.
            }
        }
    }
}
