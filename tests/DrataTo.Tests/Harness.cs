/*
 * Test infrastructure: one fixture starts two in-process backends on free loopback ports from JSON
 * data. PhoneTest gives each test a Screen driving the app against one of them, and
 * RecordingServer answers raw HTTP for the service tests. Parallel runs are disabled for the
 * assembly because tests set statics such as App.BACKENDADDR and the geolocator, which concurrent
 * tests would overwrite. Every PhoneTest shares one Backends through the "phone" collection, so
 * records in the full backend's Store build up from test to test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DrataTo.Backend;
using DrataTo.Phone;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrataTo.Tests
{
    /// <summary>The backend stand-in, started in-process on a free loopback port.</summary>
    public sealed class RunningBackend : IDisposable
    {
        readonly WebApplication app;

        /// <summary>
        /// The data goes to a temporary file passed as --data, and the chosen address as --urls.
        /// Store is resolved from the running app's services, so tests read the Store its endpoints
        /// use.
        /// </summary>
        public RunningBackend(JsonNode data)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToJsonString());
            Url = "http://127.0.0.1:" + FreePort();
            app = DrataTo.Backend.Backend.Build(new[] { "--urls", Url, "--data", file });
            app.StartAsync().GetAwaiter().GetResult();
            Store = (Store)app.Services.GetService(typeof(Store));
        }

        public string Url { get; }
        public Store Store { get; }

        static int FreePort()
        {
            // Port 0 lets the system assign a free port. The listener is stopped at once so the
            // backend can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Two backends: the shipped data with more parks and news than one page, and seasons open
    /// for albacore and dolphin fish only; and an empty one whose seasons are all closed.
    /// </summary>
    public sealed class Backends : IDisposable
    {
        public Backends()
        {
            // An open season runs all year. A closed season is a single day chosen to differ from
            // today's month and day, so it is closed whenever the tests run.
            var today = DateTime.Now.ToString("MM-dd");
            var closedDay = today == "01-01" ? "12-31" : "01-01";
            JsonNode Season(bool open) => new JsonObject { ["From"] = open ? "01-01" : closedDay, ["To"] = open ? "12-31" : closedDay };

            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            // Adds 20 parks and 20 news items so each list runs past one page of 20. The extra
            // parks sit at latitude and longitude 10, far from the shipped parks.
            for (int i = 1; i <= 20; i++)
            {
                data["Parks"].AsArray().Add(new JsonObject { ["Id"] = 100 + i, ["Name"] = "Far park " + i, ["Photo"] = "/p/" + i + ".jpg", ["Lat"] = 10.0, ["Lng"] = 10.0 });
                data["News"].AsArray().Add(new JsonObject { ["Id"] = 100 + i, ["Date"] = "01/01/2026", ["Title"] = "Old news " + i, ["TitleMT"] = "Aħbar qadima " + i, ["Description"] = "", ["DescriptionMT"] = "" });
            }
            data["Seasons"] = new JsonObject { ["Tuna"] = Season(false), ["Albacore"] = Season(true), ["DolphinFish"] = Season(true) };
            Full = new RunningBackend(data);

            // Besides its closed seasons, the empty backend has no parks, news or catalogue data.
            var empty = new JsonObject
            {
                ["Seasons"] = new JsonObject { ["Tuna"] = Season(false), ["Albacore"] = Season(false), ["DolphinFish"] = Season(false) }
            };
            Empty = new RunningBackend(empty);
        }

        public RunningBackend Full { get; }
        public RunningBackend Empty { get; }

        public void Dispose()
        {
            Full.Dispose();
            Empty.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates Backends once for all tests in the "phone" collection and disposes it after
    /// the last one.
    /// </summary>
    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<Backends>
    {
    }

    /// <summary>A test drives the app on the phone stand-in as a person would.</summary>
    [Collection("phone")]
    public abstract class PhoneTest : IDisposable
    {
        protected readonly Backends backends;
        protected Screen screen;
        protected readonly StringWriter output = new StringWriter();

        protected PhoneTest(Backends backends)
        {
            this.backends = backends;
        }

        /// <summary>
        /// url defaults to the full backend and token opens the app as a deep link. Each start gets
        /// a new temporary database file, so nothing saved on the phone carries over.
        /// </summary>
        protected Screen Start(string token = null, string url = null)
        {
            screen?.Close();
            screen = new Screen(output).Start(url ?? backends.Full.Url, token, Path.GetTempFileName());
            return screen;
        }

        /// <summary>
        /// This is the full backend's Store even when the test started against the empty one.
        /// </summary>
        protected Store Store => backends.Full.Store;

        protected string Shown => screen.Render();

        protected void Tap(params string[] texts)
        {
            // The texts are tapped in order. A failure message includes the rendered screen to
            // show what was there instead.
            foreach (var text in texts)
                Assert.True(screen.Tap(text), "nothing to tap called " + text + " on\n" + Shown);
        }

        protected void Menu(string row)
        {
            screen.Menu();
            Tap(row);
        }

        protected void Type(params string[] texts)
        {
            // The texts fill fields 1, 2, 3 and so on in the order given.
            for (int i = 0; i < texts.Length; i++)
                screen.Type(i + 1, texts[i]);
        }

        /// <summary>A picture file for the camera to take.</summary>
        protected static string Photo()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            return file;
        }

        /// <summary>
        /// The first six hex characters of a new GUID.
        /// </summary>
        protected static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 6);

        public void Dispose() => screen?.Close();
    }

    /// <summary>A loopback server that answers every request alike and records the addresses asked for.</summary>
    public sealed class RecordingServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// The port is found the same way as in FreePort, then an HttpListener takes that address.
        /// </summary>
        public RecordingServer(int status, string body)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // A background loop answers each request with the same status and body. It records the
            // RawUrl, which is the path and query, under a lock because tests read Requests from
            // another thread.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    lock (Requests)
                        Requests.Add(context.Request.RawUrl);
                    context.Response.StatusCode = status;
                    var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }
        public List<string> Requests { get; } = new List<string>();

        /// <summary>
        /// Closing the listener stops new requests from being answered.
        /// </summary>
        public void Dispose() => listener.Close();
    }
}
