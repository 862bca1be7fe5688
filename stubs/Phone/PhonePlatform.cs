// Stand-in for the phone's platform layer: the Xamarin.Forms platform services that a
// renderer-based head would give (main thread, timers, named sizes, opening addresses), the
// system resources, and the IBaseUrl that a platform head provides. RuntimePlatform is neither
// Android nor iOS, so the shared code takes its third branch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DrataTo.Phone
{
    /// <summary>
    /// The phone's main thread: work posted to it waits in a queue until the screen runs it.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        /// <summary>
        /// Posted work waits until the screen drains the queue, instead of running on a main thread
        /// that keeps running on its own.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public void Invoke(Action action) => queue.Add(action);

        public bool TryTake(out Action action, int millisecondsTimeout) => queue.TryTake(out action, millisecondsTimeout);
    }

    public class PhonePlatform : IPlatformServices
    {
        readonly MainThread mainThread;

        public PhonePlatform(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        /// <summary>Addresses handed to the browser, store or maps app.</summary>
        public List<Uri> Opened { get; } = new List<Uri>();

        public bool IsInvokeRequired => SynchronizationContext.Current != mainThread;

        public string RuntimePlatform => "Phone";

        /// <summary>
        /// Always light, whatever the device is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Invoke(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();

        /// <summary>
        /// Only records and prints the address; on Android the platform hands it to another app to
        /// view.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Opened.Add(uri);
            Console.WriteLine("(browser) opens " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => mainThread.Invoke(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every view measures 100 by 40 whatever its content and constraints; the platform would
        /// measure the rendered native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 40));

        class PhoneTicker : Ticker
        {
            /// <summary>
            /// The ticker never starts, so animations get no frames here.
            /// </summary>
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    /// <summary>The app's private storage (the image cache), in a temporary folder.</summary>
    public class PhoneStorage : IIsolatedStorageFile
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "drata-phone-storage");

        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    public class PhoneResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Relative addresses in the app's HTML resolve against the working folder.</summary>
    public class PhoneBaseUrl : IBaseUrl
    {
        public string Get() => new Uri(Directory.GetCurrentDirectory() + "/").AbsoluteUri;
    }
}
