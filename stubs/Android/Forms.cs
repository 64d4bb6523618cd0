// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android is not here): no
// renderer; Forms.Init gives Forms its platform services on the main looper, the system resources,
// and Application.Properties kept in the file named by the FORMS_PROPERTIES_FILE setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        /// <summary>
        /// Only keeps the context and registers three services, while Android's Forms.Init also
        /// sets up renderers and other platform parts.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.Register<SystemResourcesProvider>();
            DependencyService.Register<PropertiesDeserializer>();
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Looper.MainLooper.PostDelayed(() => { if (callback()) StartTimer(interval, callback); }, interval);
        }

        public Ticker CreateTicker() => new AnimationsDisabledTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every named size is 14 here, whereas on Android it depends on the NamedSize and the
        /// element type.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        // Not used by the app
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }

    /// <summary>
    /// Reports animations as disabled, so they complete at once.
    /// </summary>
    class AnimationsDisabledTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class PropertiesDeserializer : IDeserializer
    {
        static string PropertiesFile => Environment.GetEnvironmentVariable("FORMS_PROPERTIES_FILE") ?? "PropertyStore.json";

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            // Values come back as JSON types, so a saved int returns as a long, unlike Forms on
            // Android, which keeps saved types through a DataContract serializer.
            IDictionary<string, object> properties = File.Exists(PropertiesFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PropertiesFile))
                : new Dictionary<string, object>();
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// No renderer: the screen is the console, where the page titles and label texts are
        /// printed as they change.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
        }

        static void Show(Element element)
        {
            if (element is Page || element is Label)
                element.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == Page.TitleProperty.PropertyName || e.PropertyName == Label.TextProperty.PropertyName)
                        Console.WriteLine("[screen] " + (sender is Page page ? page.Title : ((Label)sender).Text));
                };
            foreach (var child in element.LogicalChildren)
                Show(child);
        }
    }
}
