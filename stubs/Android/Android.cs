// Stand-in for the Android types that the app's Android head calls (Android is not here): the
// activity and application lifecycle, the main looper, permissions, intents.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
    }

    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        /// <summary>
        /// The user answers at once: each permission is granted unless the ANDROID_DENIED_PERMISSIONS
        /// setting (a comma-separated list) refuses it.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Unlike Android, where requestPermissions shows a dialog and the answer arrives later
            // through OnRequestPermissionsResult, here the answer is recorded before returning, so
            // a CheckSelfPermission just after the request already sees it.
            foreach (var permission in permissions)
            {
                requested.Add(permission);
                Console.WriteLine("[android] " + permission + (Denied(permission) ? " denied" : " granted"));
            }
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
    }

    /// <summary>
    /// Android's part of running the app, on the main looper: the [Application] class is created and
    /// its OnCreate run, then the MainLauncher activity is created and resumed; later it is paused
    /// and resumed again.
    /// </summary>
    public static class Launcher
    {
        public static Activity Activity { get; private set; }

        public static Task Start(System.Reflection.Assembly app) => Run(() =>
        {
            var types = app.GetTypes();
            var application = (Application)Activator.CreateInstance(types.Single(t => t.IsDefined(typeof(ApplicationAttribute), false)), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            Activity = (Activity)Activator.CreateInstance(types.Single(t => ((ActivityAttribute)Attribute.GetCustomAttribute(t, typeof(ActivityAttribute)))?.MainLauncher == true));
            Activity.PerformCreate(null);
            Activity.PerformResume();
            return Task.CompletedTask;
        });

        public static Task Pause() => Run(() => { Activity.PerformPause(); return Task.CompletedTask; });

        public static Task Resume() => Run(() => { Activity.PerformResume(); return Task.CompletedTask; });

        /// <summary>
        /// Runs the work on the main looper and completes when it has.
        /// </summary>
        public static Task Run(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>();
            Looper.MainLooper.Post(async () =>
            {
                try
                {
                    await work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        protected static readonly HashSet<string> requested = new HashSet<string>();

        protected static bool Denied(string permission) => (Environment.GetEnvironmentVariable("ANDROID_DENIED_PERMISSIONS") ?? "").Split(',').Contains(permission);

        public Permission CheckSelfPermission(string permission) => requested.Contains(permission) && !Denied(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Only prints the action, whereas Android would start the matching activity, such as the
        /// location settings screen.
        /// </summary>
        public void StartActivity(Intent intent) => Console.WriteLine("[android] start activity " + intent.Action);
    }

    public class Intent
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Configuration
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    /// <summary>
    /// The main thread: it runs posted work in order, under a SynchronizationContext that posts to it.
    /// </summary>
    public class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly SortedDictionary<(DateTime, long), Action> delayed = new SortedDictionary<(DateTime, long), Action>();
        long posted;
        readonly Thread thread;

        public static Looper MainLooper { get; } = new Looper();

        Looper()
        {
            // The main thread here is a background thread started on first use of MainLooper, not
            // the process's first thread as on Android.
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The exception is logged and the loop goes on, whereas on Android an uncaught
                    // exception on the main thread ends the app.
                    Console.Error.WriteLine("[android] uncaught exception: " + e);
                }
            }
        }

        /// <summary>
        /// Android's Looper has no Post method; there, work is posted through a Handler bound to
        /// the looper.
        /// </summary>
        public void Post(Action action) => queue.Add(action);

        // Delayed actions reach the queue in order of due time, ties in posting order, as on Android.
        public void PostDelayed(Action action, TimeSpan delay)
        {
            var key = (DateTime.UtcNow + delay, Interlocked.Increment(ref posted));
            lock (delayed)
                delayed.Add(key, action);
            Task.Delay(delay).ContinueWith(t =>
            {
                lock (delayed)
                    while (delayed.Count > 0 && delayed.Keys.First().CompareTo(key) <= 0)
                    {
                        var first = delayed.First();
                        delayed.Remove(first.Key);
                        Post(first.Value);
                    }
            });
        }
    }

    class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper looper;

        public LooperSynchronizationContext(Looper looper)
        {
            this.looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

        public override SynchronizationContext CreateCopy() => this;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer
    }
}

// Namespaces that MainActivity imports; nothing in them is called.
namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Widget
{
    public class FrameLayout : Android.Views.View
    {
    }
}
