// Stand-in for the phone's screen and touch: it drives the app's pages the way the platform
// renderers would (appearing and disappearing, taps, typing, scrolling, alerts) and shows the
// page on screen as text. The console start and the tests both use it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ModernHttpClient;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Messaging;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using ZXing.Net.Mobile.Forms;

namespace DrataTo.Phone
{
    public class Screen
    {
        public MainThread MainThread { get; } = new MainThread();
        public PhonePlatform Platform { get; }
        public TextWriter Out { get; }

        /// <summary>Every alert raised so far, as "title: message".</summary>
        public List<string> Alerts { get; } = new List<string>();

        AlertArguments question;
        Page shown;
        readonly HashSet<WebView> loaded = new HashSet<WebView>();
        readonly Dictionary<string, string> fetched = new Dictionary<string, string>();

        readonly List<InputView> fields = new List<InputView>();
        readonly List<DatePicker> dateFields = new List<DatePicker>();
        readonly List<Picker> pickers = new List<Picker>();
        readonly List<Switch> switches = new List<Switch>();

        public Screen(TextWriter output = null)
        {
            Out = output ?? TextWriter.Null;
            Platform = new PhonePlatform(MainThread);
            // Forms.Init on Android sets the platform services along with other set-up; here only
            // the services are set, and no plug-in is initialised as MainActivity does.
            Device.PlatformServices = Platform;
            DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
            DependencyService.Register<IBaseUrl, PhoneBaseUrl>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);

            // The device starts as a person would hold it: online, mail set up, GPS on with no fix.
            CrossConnectivity.Current.IsConnected = true;
            CrossMessaging.Current.EmailMessenger.CanSendEmail = true;
            CrossMessaging.Current.EmailMessenger.Sent.Clear();
            CrossMessaging.Current.PhoneDialer.Dialled.Clear();
            CrossGeolocator.Current.IsGeolocationEnabled = true;
            CrossGeolocator.Current.Fix = null;
            CrossMedia.Current.NextPhoto = null;
            CrossPermissions.Current.Asked.Clear();
            CrossPermissions.Current.Answers.Clear();
        }

        /// <summary>
        /// Does what MainActivity does: opens the database, points the app at its backend and
        /// loads the app, with the licence token when the deep link gave one.
        /// </summary>
        public Screen Start(string backend, string token = null, string database = "drata.db3")
        {
            // Unlike MainActivity, this only constructs the app and calls no LoadApplication, and
            // no activity lifecycle follows, so nothing here sends the app its start, sleep or
            // resume events.
            Run(() =>
            {
                App.BACKENDADDR = backend;
                // The path is passed as given, so the default name does not land in the Personal
                // folder that MainActivity combines it with.
                App.SetDatabaseConnection(database, false);
                if (string.IsNullOrEmpty(token))
                    new App();
                else
                    new App(token);
            });
            return this;
        }

        public void Close() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);

        void OnAlert(Page page, AlertArguments args)
        {
            Alerts.Add(args.Title + ": " + args.Message);
            // A one-button alert is dismissed at once here, with false queued as its result; on a
            // phone the awaited task finishes only when the person taps the button.
            if (args.Accept == null)
            {
                Out.WriteLine("(alert) " + args.Title + ": " + args.Message + " [" + args.Cancel + "]");
                MainThread.Invoke(() => args.SetResult(false));
            }
            else
            {
                Out.WriteLine("(question) " + args.Title + ": " + args.Message + " [" + args.Accept + " = yes / " + args.Cancel + " = no]");
                question = args;
            }
        }

        public string LastAlert => Alerts.Count == 0 ? null : Alerts[Alerts.Count - 1];

        // ---- the app's main thread ----

        /// <summary>Runs a touch on the main thread, then lets the app's work settle.</summary>
        public void Run(Action touch)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(MainThread);
            try
            {
                Guard(touch);
                Settle();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Out.WriteLine("(app error) " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>
        /// Runs queued main-thread work until nothing is queued, no request is in flight and the
        /// app has been quiet for a moment.
        /// </summary>
        void Settle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            var quietSince = DateTime.UtcNow;
            UpdateShown();
            while (DateTime.UtcNow < deadline)
            {
                if (MainThread.TryTake(out var work, 10))
                {
                    Guard(work);
                    UpdateShown();
                    quietSince = DateTime.UtcNow;
                }
                else if (NativeMessageHandler.InFlight > 0)
                {
                    quietSince = DateTime.UtcNow;
                }
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds > 60)
                {
                    return;
                }
            }
        }

        /// <summary>The page a person sees: the menu when it is open, else the top of the stack.</summary>
        public Page Shown
        {
            get
            {
                Page page = Application.Current?.MainPage;
                if (page is MasterDetailPage md)
                    page = md.IsPresented ? md.Master : md.Detail;
                if (page is NavigationPage nav)
                    page = nav.CurrentPage;
                return page;
            }
        }

        void UpdateShown()
        {
            var page = Shown;
            foreach (var web in Descendants(page).OfType<WebView>())
                LoadFirst(web);
            if (page == shown)
                return;
            var old = shown;
            shown = page;
            old?.SendDisappearing();
            for (Element e = page; e != null; e = e.Parent)
                if (e is VisualElement v)
                    v.IsPlatformEnabled = true;
            page?.SendAppearing();
        }

        void LoadFirst(WebView web)
        {
            // Every address counts as loaded with Success at once and nothing is fetched; a
            // phone's web view raises Navigated only after the page loads, and can report a
            // failure or timeout instead.
            if (!loaded.Add(web) || !(web.Source is UrlWebViewSource source))
                return;
            var nav = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, source.Url);
            ((IWebViewController)web).SendNavigating(nav);
            if (!nav.Cancel)
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, source.Url, WebNavigationResult.Success));
        }

        // ---- touches ----

        /// <summary>Taps a button, list row, menu row, or tappable image or label by its text.</summary>
        public bool Tap(string text)
        {
            var target = Find(text);
            if (target == null)
            {
                Out.WriteLine("(nothing to tap called \"" + text + "\")");
                return false;
            }
            Run(target);
            return true;
        }

        Action Find(string text)
        {
            var page = Shown;
            var all = Descendants(page).Where(Visible).ToList();
            foreach (var exact in new[] { true, false })
            {
                bool Match(string s) => s != null && (exact ? string.Equals(s.Trim(), text, StringComparison.OrdinalIgnoreCase)
                                                             : s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                foreach (var b in all.OfType<Button>())
                    if (Match(ButtonText(b)))
                        return () =>
                        {
                            if (b.IsEnabled)
                                ((IButtonController)b).SendClicked();
                            else
                                Out.WriteLine("(the button is disabled)");
                        };
                foreach (var list in all.OfType<ListView>())
                {
                    var cells = Cells(list);
                    for (int i = 0; i < cells.Count; i++)
                    {
                        var index = i;
                        var cell = cells[i];
                        if (Match(CellText(cell)))
                            return () => list.NotifyRowTapped(index, cell);
                    }
                }
                foreach (var table in all.OfType<TableView>())
                    for (int s = 0; s < table.Root.Count; s++)
                        for (int r = 0; r < table.Root[s].Count; r++)
                        {
                            int section = s, row = r;
                            if (Match(CellText(table.Root[s][r])))
                                return () => ((ITableViewController)table).Model.RowSelected(section, row);
                        }
                foreach (var view in all.OfType<View>().Where(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                    if (Match(ImageName(view)) || Match(LabelText(view)) || (view is Image && Caption(view).Any(Match)))
                        return () => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            }
            return null;
        }

        public void Type(int field, string text)
        {
            Collect();
            Run(() =>
            {
                if (field >= 1 && field <= fields.Count)
                    fields[field - 1].Text = text;
                else if (field > fields.Count && field <= fields.Count + dateFields.Count)
                {
                    var picker = dateFields[field - fields.Count - 1];
                    picker.Date = DateTime.ParseExact(text, "d/M/yyyy", CultureInfo.InvariantCulture);
                    ((IVisualElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    ((IVisualElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                }
                else
                    Out.WriteLine("(no text field " + field + ")");
            });
        }

        public void Pick(int picker, int item)
        {
            Collect();
            Run(() =>
            {
                if (picker >= 1 && picker <= pickers.Count && item >= 0 && item < pickers[picker - 1].Items.Count)
                    pickers[picker - 1].SelectedIndex = item;
                else
                    Out.WriteLine("(no picker " + picker + " with item " + item + ")");
            });
        }

        public void Toggle(int number)
        {
            Collect();
            Run(() =>
            {
                if (number >= 1 && number <= switches.Count)
                    switches[number - 1].IsToggled = !switches[number - 1].IsToggled;
                else
                    Out.WriteLine("(no switch " + number + ")");
            });
        }

        public void Search() => Run(() =>
        {
            foreach (var bar in Descendants(Shown).OfType<SearchBar>())
                ((ISearchBarController)bar).OnSearchButtonPressed();
        });

        /// <summary>Scrolls the list on screen to its last row.</summary>
        public void More() => Run(() =>
        {
            // Only the last cell of each list gets an appearing event; a scrolling list on a phone
            // raises it for each cell as it comes into view.
            foreach (var list in Descendants(Shown).Where(Visible).OfType<ListView>())
            {
                var cells = Cells(list);
                if (cells.Count > 0)
                    ((IListViewController)list).SendCellAppearing(cells[cells.Count - 1]);
            }
        });

        public void Menu() => Run(() =>
        {
            if (Application.Current.MainPage is MasterDetailPage md)
                md.IsPresented = true;
        });

        public void Back() => Run(() =>
        {
            if (Application.Current.MainPage is MasterDetailPage md && md.IsPresented)
                md.IsPresented = false;
            else if (!Application.Current.MainPage.SendBackButtonPressed())
                Out.WriteLine("(back leaves the app)");
        });

        /// <summary>The camera on screen reads a QR code.</summary>
        public void Scan(string text) => Run(() =>
        {
            if (!(Shown is ZXingScannerPage scanner) || !scanner.Scan(text))
                Out.WriteLine("(no scanner on screen)");
        });

        /// <summary>The web view on screen goes to an address, as when its page links there.</summary>
        public void Open(string url) => Run(() =>
        {
            var web = Descendants(Shown).OfType<WebView>().FirstOrDefault();
            if (web == null)
            {
                Out.WriteLine("(no web view on screen)");
                return;
            }
            var source = new UrlWebViewSource { Url = url };
            var nav = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(nav);
            if (nav.Cancel)
                return;
            loaded.Add(web);
            web.Source = source;
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        });

        /// <summary>Answers the two-button alert on screen.</summary>
        public void Answer(bool yes)
        {
            var args = question;
            question = null;
            if (args == null)
                Out.WriteLine("(no question on screen)");
            else
                Run(() => args.SetResult(yes));
        }

        public bool Asking => question != null;

        // ---- what the screen shows ----

        static bool Visible(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        public static IEnumerable<Element> Descendants(Element root)
        {
            if (root == null)
                yield break;
            yield return root;
            IEnumerable<Element> children;
            switch (root)
            {
                case ContentPage page: children = new[] { page.Content }; break;
                case ScrollView scroll: children = new[] { scroll.Content }; break;
                case ContentView content: children = new[] { content.Content }; break;
                case Layout layout: children = layout.Children.OfType<Element>(); break;
                default: children = Enumerable.Empty<Element>(); break;
            }
            foreach (var child in children)
                foreach (var e in Descendants(child))
                    yield return e;
        }

        static List<Cell> Cells(ListView list)
        {
            var cells = new List<Cell>();
            var items = list.TemplatedItems;
            for (int i = 0; i < items.Count; i++)
                cells.Add(items[i]);
            return cells;
        }

        static string ImageName(Element view)
        {
            if (!(view is Image image))
                return null;
            switch (image.Source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                default: return null;
            }
        }

        /// <summary>The labels beside a picture in its layout, as its caption.</summary>
        static IEnumerable<string> Caption(Element view) =>
            view.Parent is Layout layout ? layout.Children.Select(LabelText).Where(t => t != null) : Enumerable.Empty<string>();

        static string LabelText(Element view)
        {
            if (!(view is Label label))
                return null;
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return label is Controls.HtmlFormattedLabel ? HtmlToText(text) : text;
        }

        /// <summary>What shares the grid cell of a button with no text, as a tile's picture and label do.</summary>
        static IEnumerable<Element> Tile(Button button) =>
            !string.IsNullOrEmpty(button.Text) || !(button.Parent is Grid grid) ? Enumerable.Empty<Element>()
                : grid.Children.Where(c => c != button && Grid.GetRow(c) == Grid.GetRow(button) && Grid.GetColumn(c) == Grid.GetColumn(button)).SelectMany(Descendants);

        /// <summary>A button with no text is named by its tile.</summary>
        static string ButtonText(Button button) =>
            string.IsNullOrEmpty(button.Text)
                ? string.Join(" ", Tile(button).Select(e => LabelText(e) ?? ImageName(e)).Where(s => !string.IsNullOrEmpty(s)))
                : button.Text;

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell text: return string.IsNullOrEmpty(text.Detail) ? text.Text : text.Text + " — " + text.Detail;
                case ViewCell view:
                    var parts = Descendants(view.View).Where(Visible).Select(e => LabelText(e) ?? ImageName(e)).Where(s => !string.IsNullOrEmpty(s));
                    return string.Join(" | ", parts);
                default: return cell?.ToString();
            }
        }

        public static string HtmlToText(string html)
        {
            if (html == null)
                return null;
            html = Regex.Replace(html, @"<head>.*?</head>|<style>.*?</style>|<title>.*?</title>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<img[^>]*src=""([^""]*)""[^>]*>", "\n(picture) $1\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<br\s*/?>|</p>|</h\d>|</div>|</li>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<[^>]*>", "");
            html = WebUtility.HtmlDecode(html).Replace('\u00a0', ' ');
            var lines = html.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0);
            return string.Join("\n", lines);
        }

        void Collect()
        {
            fields.Clear();
            dateFields.Clear();
            pickers.Clear();
            switches.Clear();
            foreach (var e in Descendants(Shown).Where(Visible))
            {
                if (e is Entry || e is Editor || e is SearchBar) fields.Add((InputView)e);
                else if (e is DatePicker d) dateFields.Add(d);
                else if (e is Picker p) pickers.Add(p);
                else if (e is Switch s) switches.Add(s);
            }
        }

        /// <summary>The page on screen as text.</summary>
        public string Render()
        {
            Collect();
            var page = Shown;
            var sb = new StringBuilder();
            sb.AppendLine("== " + (page?.Title ?? "") + " ==");
            var tiles = Descendants(page).OfType<Button>().SelectMany(Tile).ToHashSet();
            foreach (var e in Descendants(page).Where(Visible).Where(e => !tiles.Contains(e)))
            {
                switch (e)
                {
                    case Button b:
                        sb.AppendLine("[" + ButtonText(b) + "]" + (b.IsEnabled ? "" : " (disabled)"));
                        break;
                    case Label l when !string.IsNullOrWhiteSpace(LabelText(l)):
                        sb.AppendLine((l.GestureRecognizers.Count > 0 ? "(tap) " : "") + LabelText(l));
                        break;
                    case Image i when i.GestureRecognizers.Count > 0:
                        sb.AppendLine("(tap image) " + ImageName(i));
                        break;
                    case Image i when i.Source is UriImageSource || (i.Source is FileImageSource f && Path.IsPathRooted(f.File)):
                        sb.AppendLine("(picture) " + ImageName(i));
                        break;
                    case DatePicker d:
                        sb.AppendLine("{" + (fields.Count + dateFields.IndexOf(d) + 1) + "} date: " + d.Date.ToString("d/M/yyyy"));
                        break;
                    case Picker p:
                        sb.AppendLine("<" + (pickers.IndexOf(p) + 1) + "> " + p.Title + ": " +
                            string.Join(" | ", p.Items.Select((item, n) => n + "=" + (n == p.SelectedIndex ? "*" + item + "*" : item))) +
                            (p.IsEnabled ? "" : " (disabled)"));
                        break;
                    case Switch s:
                        sb.AppendLine("(switch " + (switches.IndexOf(s) + 1) + ") " + (s.IsToggled ? "on" : "off"));
                        break;
                    case InputView input:
                        sb.AppendLine("{" + (fields.IndexOf(input) + 1) + "} " + (string.IsNullOrEmpty(input.Placeholder) ? "" : input.Placeholder + ": ") + input.Text);
                        break;
                    case ListView list:
                        foreach (var cell in Cells(list))
                            sb.AppendLine("- " + CellText(cell));
                        break;
                    case TableView table:
                        foreach (var section in table.Root)
                            foreach (var cell in section)
                                sb.AppendLine("- " + CellText(cell));
                        break;
                    case Map map:
                        var centre = map.LastMoveToRegion.Center;
                        sb.AppendLine("(map) centred at " + centre.Latitude.ToString(CultureInfo.InvariantCulture) + ", " + centre.Longitude.ToString(CultureInfo.InvariantCulture));
                        foreach (var pin in map.Pins)
                            sb.AppendLine("(pin) " + pin.Label + " at " + pin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + ", " + pin.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                        break;
                    case WebView web:
                        if (web.Source is HtmlWebViewSource html)
                            sb.AppendLine(HtmlToText(html.Html));
                        else if (web.Source is UrlWebViewSource url)
                            sb.AppendLine("(web page) " + url.Url + Fetch(url.Url));
                        break;
                    case ZXingScannerPage scanner when scanner.IsScanning:
                        sb.AppendLine("(camera scanning: hold a QR code up with scan TEXT)");
                        break;
                    case ActivityIndicator busy when busy.IsRunning:
                        sb.AppendLine("(busy)");
                        break;
                }
            }
            if (question != null)
                sb.AppendLine("(question waiting: yes or no) " + question.Title + ": " + question.Message);
            return sb.ToString();
        }

        /// <summary>The text of a page that this machine can reach; other addresses show as addresses.</summary>
        string Fetch(string url)
        {
            if (fetched.TryGetValue(url, out var text))
                return text;
            text = "";
            try
            {
                var uri = new Uri(url);
                // Only loopback addresses are fetched for their text, and each fetch is cached for
                // the screen's life, whereas a phone's web view loads any address it can reach
                // every time it opens it.
                if (uri.IsLoopback)
                    using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                        text = "\n" + HtmlToText(client.GetStringAsync(uri).GetAwaiter().GetResult());
            }
            catch (Exception)
            {
            }
            return fetched[url] = text;
        }
    }
}
