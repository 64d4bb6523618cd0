// Stand-in for the OpenWeatherMap server (not reachable here), used as the app's HTTP proxy: it
// answers GET /data/2.5/weather?lat=&lon= with the observation of its data file at that position,
// and with OpenWeatherMap's "city not found" reply where it has none.
// Usage: WeatherServer PORT [DATA_FILE]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

var port = WeatherServer.Start(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "observations.json"));
Console.WriteLine("[weather] listening on port " + port);
await Task.Delay(Timeout.Infinite);

public static class WeatherServer
{
    /// <summary>
    /// Listens on this machine's loopback; port 0 takes a free port. Returns the port.
    /// </summary>
    public static int Start(int port, string dataFile)
    {
        var observations = JArray.Parse(File.ReadAllText(dataFile));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Answer(client, observations));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Answer(TcpClient client, JArray observations)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            // A proxy gets the absolute URL: GET http://host/data/2.5/weather?lat=..&lon=.. HTTP/1.1
            var target = new Uri(new Uri("http://localhost"), reader.ReadLine().Split(' ')[1]);
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            var query = HttpUtility.ParseQueryString(target.Query);
            double.TryParse(query["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat);
            double.TryParse(query["lon"], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon);
            var observation = target.AbsolutePath == "/data/2.5/weather"
                ? observations.FirstOrDefault(o => Math.Abs((double)o["coord"]["lat"] - lat) < 0.01 && Math.Abs((double)o["coord"]["lon"] - lon) < 0.01)
                : null;
            Console.WriteLine("[weather] " + target.PathAndQuery + " -> " + (observation?["name"] ?? "city not found"));
            var body = Encoding.UTF8.GetBytes((observation ?? new JObject { ["cod"] = "404", ["message"] = "city not found" }).ToString());
            var head = "HTTP/1.1 " + (observation == null ? "404 Not Found" : "200 OK") + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body);
        }
    }
}
