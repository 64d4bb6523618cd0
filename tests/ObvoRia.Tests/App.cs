using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.ViewModels.BLE;
using Newtonsoft.Json.Linq;
using ObvoRia.Pages;
using Plugin.BLE;
using Xamarin.Forms;
using Xunit;

// The app's state is static: the tests share one start and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObvoRia.Tests
{
    /// <summary>
    /// The app, started once as the host starts it, with the sample controller advertised, a saved
    /// "sugar" theme, the weather server as proxy and a GPS position; the console is the dialogs'
    /// input and the tests' view of what the app shows, and of what would crash it.
    /// </summary>
    static class App
    {
        public const string Frame = "020F41510A034B0881322B";
        public const string SampleId = "00000000-0000-0000-0000-0000b1e00001";
        public const string Paris = "48.8566,2.3522";
        public static readonly string DevicesFile = Path.GetTempFileName();
        public static readonly string PropertiesFile = Path.GetTempFileName();
        static readonly Answers input = new Answers();
        static readonly StringWriter log = new StringWriter();
        static readonly TextWriter output = TextWriter.Synchronized(log);
        static readonly Lazy<Task> started = new Lazy<Task>(Start);

        public static Task Started => started.Value;

        static async Task Start()
        {
            File.WriteAllText(PropertiesFile, "{\"theme\":\"sugar\"}");
            SetDevices(Controller("Brivitix", SampleId));
            var port = WeatherServer.Start(0, Path.Combine(AppContext.BaseDirectory, "observations.json"));
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("BLE_DEVICES_FILE", DevicesFile);
            Environment.SetEnvironmentVariable("FORMS_PROPERTIES_FILE", PropertiesFile);
            Environment.SetEnvironmentVariable("GPS_POSITION", Paris);
            Console.SetIn(input);
            Console.SetOut(output);
            Console.SetError(output);
            await Launcher.Start(typeof(ObvoRia.Droid.MainActivity).Assembly);
            await WaitFor(() => MainController.BleController.has_scanned);
        }

        public static DeviceListViewModel Devices => MainController.BleController.DeviceListVM;

        public static MainPage Page => (MainPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;

        public static BleAdapter Adapter => (BleAdapter)CrossBluetoothLE.Current.Adapter;

        /// <summary>
        /// What the app printed since the mark.
        /// </summary>
        public static string Output(int mark = 0)
        {
            lock (output)
                return log.ToString().Substring(mark);
        }

        public static int Mark() => Output().Length;

        /// <summary>
        /// The next answer on standard input; null ends the input.
        /// </summary>
        public static void Answer(string line) => input.Lines.Add(line);

        public static Task OnMain(Func<Task> work) => Launcher.Run(work);

        public static Task OnMain(Action work) => Launcher.Run(() => { work(); return Task.CompletedTask; });

        public static async Task WaitFor(Func<bool> condition, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end;)
                await Task.Delay(50);
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// The sample controller under another name and id, with its own frame or connection error.
        /// </summary>
        public static JObject Controller(string name, string id, string frame = Frame, string error = null)
        {
            var device = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "devices.json")))[0];
            device["name"] = name;
            device["id"] = id;
            device["error"] = error;
            device.SelectToken("services[0].characteristics[1]")["value"] = frame;
            return device;
        }

        public static void SetDevices(params JObject[] devices) => File.WriteAllText(DevicesFile, new JArray(devices).ToString());

        public static Task Scan() => OnMain(() => Devices.TryStartScanning());

        /// <summary>
        /// Connects to the sample controller unless it is connected already.
        /// </summary>
        public static async Task Connected()
        {
            await Started;
            if (MainController.BleController.ConnectedDevice?.IsConnected == true && MainController.BleController.ConnectedDevice.Name == "Brivitix")
                return;
            SetDevices(Controller("Brivitix", SampleId));
            await Scan();
            Assert.Equal("Brivitix", Devices.ToolbarTitle);
        }

        /// <summary>
        /// The commands written to the connected controller's MLDP data characteristic.
        /// </summary>
        public static string[] Written() => ((BleCharacteristic)Devices.CharacteristicMLDP.Characteristic).Written.Select(Encoding.UTF8.GetString).ToArray();

        public static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        class Answers : TextReader
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

            public override string ReadLine() => Lines.Take();
        }
    }
}
