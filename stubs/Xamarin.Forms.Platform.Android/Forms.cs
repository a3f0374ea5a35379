// Stand-in for Xamarin.Forms.Forms (Xamarin.Forms.Platform.Android): Init gives Xamarin.Forms its platform services on the main looper.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            var handler = new Handler(Looper.MainLooper);
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(handler));
            Device.PlatformServices = new AndroidPlatformServices(handler);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }
    }

    /// <summary>Posts continuations to the main looper, as the UI thread's context does on a device.</summary>
    class MainThreadContext : SynchronizationContext
    {
        readonly Handler handler;

        public MainThreadContext(Handler handler) { this.handler = handler; }

        public override void Post(SendOrPostCallback d, object state) => handler.Post(() => d(state));
    }

    class AndroidPlatformServices : IPlatformServices
    {
        readonly Handler handler;

        public AndroidPlatformServices(Handler handler) { this.handler = handler; }

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        /// <summary>
        /// This stub always reports Light, whereas Xamarin.Forms on Android takes the theme from
        /// the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => handler.Post(action);

        public Ticker CreateTicker() => new FrameTicker(handler);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // Android's sizes in sp for the named sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// This stub always returns Color.Default, whereas Xamarin.Forms on Android looks the name
        /// up among Android's system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// This stub only prints the URI, whereas Xamarin.Forms on Android starts a view intent for
        /// it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("OPEN " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick() { if (callback()) handler.PostDelayed(Tick, (long)interval.TotalMilliseconds); }
            handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication() => Looper.MainLooper.Quit();

        // No native views here: a view with text is measured from its text and font size, others as requested.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text;
            double font = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            return new SizeRequest(text == null ? new Size(Math.Max(0, view.WidthRequest), Math.Max(0, view.HeightRequest))
                : new Size(Math.Min(widthConstraint, text.Length * font * 0.6), font * 1.5));
        }
    }

    /// <summary>Sends animation frames every 16 ms on the main looper while animations run.</summary>
    class FrameTicker : Ticker
    {
        readonly Handler handler;
        Timer timer;

        public FrameTicker(Handler handler) { this.handler = handler; }

        protected override void EnableTimer() => timer = new Timer(_ => handler.Post(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    /// <summary>The app's private storage: a folder under the device's HOME.</summary>
    class AppStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".isolated", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>The platform's list item styles that pages use as DynamicResource.</summary>
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary
        {
            { Device.Styles.ListItemTextStyleKey, new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 18.0 } } } },
            { Device.Styles.ListItemDetailTextStyleKey, new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 14.0 } } } }
        };
    }
}
