// Stand-in for Xamarin.Forms.Platform.Android (no Android workload can be had here): Forms.Init
// with platform services for this phone, FormsAppCompatActivity, and the ViewRenderer base with
// ElementChangedEventArgs. Only what the Android head calls. Main-thread work and timers run on the
// phone's main loop (Android.Host.Phone); DependencyService and the renderer registrar scan the
// loaded assemblies, as on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Host;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) }, default(InitializationFlags));
            IsInitialized = true;
        }

        class PhoneSystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PhoneDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes, whatever the host screen.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class PhoneTicker : Ticker
        {
            Timer Timer;

            protected override void EnableTimer() =>
                Timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => Timer?.Dispose();
        }

        class PhonePlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != Phone.MainThreadId;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here; Android reports the device's dark or light setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

            public Ticker CreateTicker() => new PhoneTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Large: return 22;
                    default: return 18;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var http = new HttpClient())
                    return new MemoryStream(await http.GetByteArrayAsync(uri, cancellationToken));
            }

            /// <summary>
            /// Throws here, where Android returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// Only writes the URI to the phone's output; Android opens it in another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Phone.Show("[open] " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Phone.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }

            public void QuitApplication() => Phone.Post(() => Environment.Exit(0));

            /// <summary>
            /// Every view measures as the full width constraint by 20 high, instead of the native
            /// view's own measurement.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(widthConstraint, 20));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        Application App;

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState) { }

        /// <summary>Makes the application current and starts it.</summary>
        protected void LoadApplication(Application application)
        {
            App = application;
            Application.Current = application;
            application.SendStart();
        }

        protected override void OnPause() => App?.SendSleep();

        protected override void OnResume() => App?.SendResume();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public TElement OldElement { get; }
        public TElement NewElement { get; }

        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }
    }

    /// <summary>A renderer's base: the phone calls SetElement when the element is shown.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : IRegisterable where TView : View where TNativeView : global::Android.Views.View
    {
        protected global::Android.Content.Context Context { get; }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        protected ViewRenderer(global::Android.Content.Context context) => Context = context;

        public void SetElement(TView element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected void SetNativeControl(TNativeView control) => Control = control;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
    }
}
