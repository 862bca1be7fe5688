// The start on this machine: the phone stand-in. It loads the app as MainActivity does and
// lets a person use it from the console (see README for the commands).
using System;
using System.Globalization;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Messaging;

namespace DrataTo.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var backend = args.Length > 0 ? args[0] : App.BACKENDADDR;
            // The token comes from the second argument, where MainActivity reads it from the
            // intent's "license" extra.
            var token = args.Length > 1 ? args[1] : null;
            var screen = new Screen(Console.Out).Start(backend, token);
            Console.Write(screen.Render());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                if (!Command(screen, line))
                    Console.WriteLine("(unknown command; see README)");
                Console.Write(screen.Render());
            }
            return 0;
        }

        static bool Command(Screen screen, string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var words = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            switch (verb)
            {
                case "tap": screen.Tap(rest); return true;
                case "type" when words.Length > 0 && int.TryParse(words[0], out var field):
                    screen.Type(field, words.Length > 1 ? words[1] : ""); return true;
                case "pick" when words.Length == 2 && int.TryParse(words[0], out var picker) && int.TryParse(words[1], out var item):
                    screen.Pick(picker, item); return true;
                case "toggle" when int.TryParse(rest, out var number): screen.Toggle(number); return true;
                case "search": screen.Search(); return true;
                case "more": screen.More(); return true;
                case "menu": screen.Menu(); return true;
                case "back": screen.Back(); return true;
                case "scan": screen.Scan(rest); return true;
                case "photo": CrossMedia.Current.NextPhoto = rest; return true;
                case "gps" when rest == "off": CrossGeolocator.Current.IsGeolocationEnabled = false; return true;
                case "gps" when words.Length == 2:
                    CrossGeolocator.Current.IsGeolocationEnabled = true;
                    CrossGeolocator.Current.Fix = new Position
                    {
                        Latitude = double.Parse(words[0], CultureInfo.InvariantCulture),
                        Longitude = double.Parse(words[1], CultureInfo.InvariantCulture)
                    };
                    return true;
                case "mail" when rest == "on" || rest == "off": CrossMessaging.Current.EmailMessenger.CanSendEmail = rest == "on"; return true;
                case "net" when rest == "on" || rest == "off": CrossConnectivity.Current.IsConnected = rest == "on"; return true;
                case "open": screen.Open(rest); return true;
                case "yes": screen.Answer(true); return true;
                case "no": screen.Answer(false); return true;
                default: return false;
            }
        }
    }
}
