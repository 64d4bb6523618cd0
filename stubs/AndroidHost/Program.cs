// Stand-in for Android starting the app: the launcher runs the app's Application and its launcher
// activity; Ctrl+C pauses the activity, then the program exits.
using System.Threading.Tasks;
using Android.App;

var stop = new TaskCompletionSource();
System.Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.TrySetResult(); };
await Launcher.Start(typeof(ObvoRia.Droid.MainActivity).Assembly);
await stop.Task;
await Launcher.Pause();
