// Device stand-in: the phone that takes the place of a real device: its commands, dialogs and page events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    /// <summary>
    /// The phone and its screen: hosts one Xamarin.Forms Application without a renderer and plays the
    /// platform's part. Each command returns what the phone printed while the work it started settled.
    /// Xamarin.Forms is process-wide, so one Phone runs at a time.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        const int QuietMs = 250, MaxSettleMs = 15000;

        readonly UiThread ui;
        readonly string dataDir;
        readonly StringBuilder output = new StringBuilder();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly HashSet<NavigationPage> navigationPages = new HashSet<NavigationPage>();
        Application app;

        public Phone(string dataDir = null)
        {
            this.dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.dataDir);
            ui = new UiThread(e => Print("crash: " + e.GetType().Name + ": " + e.Message));

            Hardware.MoveTo(null);
            Hardware.Network = NetworkAccess.Internet;
            Hardware.Photo = null;
            Hardware.GeocoderUrl = Hardware.GeocoderUrl ?? "http://127.0.0.1:5080/";
            Hardware.Screen = Print;

            Xamarin.Forms.Device.PlatformServices = new PlatformServices(ui, this.dataDir, Print);
            Xamarin.Forms.Device.Info = new PhoneInfo();
            Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile(Path.Combine(this.dataDir, "PropertyStore.forms")));
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Show(new Dialog(
                $"alert: {args.Title} | {args.Message} |", new[] { args.Accept, args.Cancel }, button => args.SetResult(button == args.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Show(new Dialog(
                $"action sheet: {args.Title} |", new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel }), args.SetResult)));
            // Unlike a real prompt, which returns the typed text on accept and null on cancel,
            // here the answer itself is the result: the cancel caption gives null, and any other
            // answer, the accept caption included, comes back as the entered text.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => Show(new Dialog(
                $"prompt: {args.Title} | {args.Message} | ({args.Placeholder}) |", new[] { args.Accept, args.Cancel }, text => args.SetResult(text == args.Cancel ? null : text), true)));
            // A platform shows or hides an activity indicator here; this stub only prints the new
            // state.
            MessagingCenter.Subscribe<Page, bool>(this, Page.BusySetSignalName, (page, busy) => Print("busy: " + (busy ? "on" : "off")));

            PopupNavigation.Instance.Pushing += OnPopupPushing;
            PopupNavigation.Instance.Popped += OnPopupPopped;
        }

        /// <summary>Creates and starts the app on the UI thread; returns what the phone printed.</summary>
        public string Start(Func<Application> createApp)
        {
            return Act(() =>
            {
                app = createApp();
                app.ModalPushed += (s, e) =>
                {
                    Print($"pushed modal: {Describe(e.Modal)}");
                    Below(e.Modal)?.SendDisappearing();
                    Appear(e.Modal);
                };
                app.ModalPopped += (s, e) =>
                {
                    Print($"popped modal: {Describe(e.Modal)}");
                    e.Modal.SendDisappearing();
                    Appear(Top());
                };
                app.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        ((Application)s).MainPage?.SendDisappearing();
                };
                app.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        Print($"main page: {Describe(((Application)s).MainPage)}");
                        Appear(((Application)s).MainPage);
                    }
                };
                Print($"main page: {Describe(app.MainPage)}");
                Appear(app.MainPage);
                app.SendStart();
            });
        }

        /// <summary>One command as a user types it; returns what the phone printed.</summary>
        public string Do(string commandLine)
        {
            var words = Words(commandLine);
            if (words.Count == 0)
                return "";
            var rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "wait":
                    Thread.Sleep(int.Parse(rest));
                    return Act(() => { });
                case "quit":
                    return Act(() =>
                    {
                        app.SendSleep();
                        app = null;
                        Print("quit");
                    });
                default:
                    return Act(() => Command(words[0], words.Skip(1).ToList(), rest));
            }
        }

        public void Dispose()
        {
            if (app != null)
                ui.Run(() => app.SendSleepAsync().Wait());
            // The app's process ends with the phone: its popups, push handlers and location listener go with it.
            ui.Run(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync();
            });
            ((FirebasePushNotificationManager)CrossFirebasePushNotification.Current).Reset();
            ((Plugin.Geolocator.GeolocatorImplementation)Plugin.Geolocator.CrossGeolocator.Current).Reset();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            MessagingCenter.Unsubscribe<Page, bool>(this, Page.BusySetSignalName);
            PopupNavigation.Instance.Pushing -= OnPopupPushing;
            PopupNavigation.Instance.Popped -= OnPopupPopped;
            Hardware.Screen = s => { };
            ui.Stop();
        }

        void Command(string verb, List<string> args, string rest)
        {
            var screen = app == null ? null : new Screen(CurrentPage());
            switch (verb)
            {
                case "show":
                    Print(screen.Show());
                    break;
                case "tap":
                    screen.Tap(rest);
                    break;
                case "type":
                    screen.Type(args[0], string.Join(" ", args.Skip(1)));
                    break;
                case "pick":
                    screen.Pick(args[0], string.Join(" ", args.Skip(1)));
                    break;
                case "check":
                    screen.Check(args[0], args[1] == "on");
                    break;
                case "select":
                    screen.Select(args[0], string.Join(" ", args.Skip(1)));
                    break;
                case "refresh":
                    screen.Refresh(args[0]);
                    break;
                case "back":
                    Back();
                    break;
                case "answer":
                    Answer(rest);
                    break;
                case "gps":
                    Hardware.MoveTo(new Location(double.Parse(args[0], CultureInfo.InvariantCulture), double.Parse(args[1], CultureInfo.InvariantCulture)));
                    break;
                case "photo":
                    Hardware.Photo = rest == "none" ? null : Path.GetFullPath(rest);
                    break;
                case "push":
                    var data = args.Select(a => a.Split('=', 2)).ToDictionary(p => p[0], p => (object)(p.Length > 1 ? p[1] : ""));
                    Print("notification: " + string.Join(" ", data.Select(d => d.Key + "=" + d.Value)));
                    ((FirebasePushNotificationManager)CrossFirebasePushNotification.Current).Deliver(data);
                    break;
                case "network":
                    Hardware.Network = rest == "off" ? NetworkAccess.None : NetworkAccess.Internet;
                    break;
                case "sleep":
                    app.SendSleep();
                    break;
                case "wake":
                    app.SendResume();
                    break;
                default:
                    throw new ScreenException("unknown command: " + verb);
            }
        }

        /// <summary>Runs the action on the UI thread, lets the work it started settle and returns what was printed.</summary>
        string Act(Action action)
        {
            ui.Run(() =>
            {
                try { action(); }
                catch (ScreenException e) { Print(e.Message); }
                catch (Exception e) { Print("crash: " + e.GetType().Name + ": " + e.Message); }
            });
            ui.Settle(QuietMs, MaxSettleMs);
            lock (output)
            {
                var text = output.ToString();
                output.Clear();
                return text;
            }
        }

        void Print(string line)
        {
            lock (output)
                output.AppendLine(line);
        }

        /// <summary>The hardware back button, as Android handles it.</summary>
        void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return;
            }
            var modals = app.MainPage.Navigation.ModalStack;
            var root = modals.LastOrDefault() ?? app.MainPage;
            if (root.SendBackButtonPressed())
                return;
            if (modals.Count > 0)
                app.MainPage.Navigation.PopModalAsync();
            else
                Print("back: the app goes to the background");
        }

        void Show(Dialog dialog)
        {
            dialogs.Add(dialog);
            Print(dialog.Text);
        }

        void Answer(string button)
        {
            var dialog = dialogs.LastOrDefault(d => d.Free || d.Buttons.Contains(button, StringComparer.OrdinalIgnoreCase))
                ?? throw new ScreenException("answer: no open dialog with " + button);
            dialogs.Remove(dialog);
            dialog.Answer(dialog.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase)) ?? button);
        }

        void OnPopupPushing(object sender, Rg.Plugins.Popup.Events.PopupNavigationEventArgs e)
        {
            e.Page.IsPlatformEnabled = true;
            Print($"popup: {Describe(e.Page)}");
        }

        void OnPopupPopped(object sender, Rg.Plugins.Popup.Events.PopupNavigationEventArgs e) => Print($"popup closed: {Describe(e.Page)}");

        /// <summary>Marks a page shown (so its alerts reach the screen) and sends it Appearing, as a platform does.</summary>
        void Appear(Page page)
        {
            if (page == null)
                return;
            Enable(page);
            page.SendAppearing();
        }

        void Enable(Page page)
        {
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Pages)
                    child.IsPlatformEnabled = true;
                if (navigationPages.Add(navigationPage))
                {
                    navigationPage.Pushed += (s, e) =>
                    {
                        Print($"pushed: {Describe(e.Page)}");
                        var stack = navigationPage.Navigation.NavigationStack;
                        if (stack.Count > 1)
                            stack[stack.Count - 2].SendDisappearing();
                        Appear(e.Page);
                    };
                    navigationPage.Popped += (s, e) =>
                    {
                        Print($"popped: {Describe(e.Page)}");
                        e.Page.SendDisappearing();
                        Appear(navigationPage.CurrentPage);
                    };
                    navigationPage.PoppedToRoot += (s, e) => Appear(navigationPage.CurrentPage);
                }
            }
        }

        Page Top() => app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;

        Page Below(Page modal)
        {
            var modals = app.MainPage.Navigation.ModalStack;
            var index = modals.ToList().IndexOf(modal);
            return index > 0 ? modals[index - 1] : app.MainPage;
        }

        /// <summary>The current screen: the top popup, else the top modal page, else the main page; inside navigation pages their current page.</summary>
        Page CurrentPage()
        {
            Page page = PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Top();
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        internal static string Describe(Page page)
        {
            var shown = page is IPageContainer<Page> container && container.CurrentPage != null ? container.CurrentPage : page;
            return $"{page.GetType().Name}{(shown != page ? " > " + shown.GetType().Name : "")} \"{shown.Title}\"";
        }

        /// <summary>Splits a command line into words; double quotes keep spaces inside a word.</summary>
        static List<string> Words(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in line.Trim())
            {
                if (c == '"')
                    quoted = !quoted;
                else if (c == ' ' && !quoted)
                {
                    if (any || word.Length > 0)
                        words.Add(word.ToString());
                    word.Clear();
                    any = false;
                    continue;
                }
                else
                    word.Append(c);
                any = true;
            }
            if (any || word.Length > 0)
                words.Add(word.ToString());
            return words;
        }

        sealed class Dialog
        {
            public Dialog(string title, IEnumerable<string> buttons, Action<string> answer, bool free = false)
            {
                Buttons = buttons.Where(b => b != null).ToList();
                Text = title + string.Concat(Buttons.Select(b => " [" + b + "]"));
                Answer = answer;
                Free = free;
            }

            public string Text { get; }

            public List<string> Buttons { get; }

            public Action<string> Answer { get; }

            /// <summary>A prompt takes any text.</summary>
            public bool Free { get; }
        }
    }

    /// <summary>What the user tried could not be done on this screen; the phone prints the message.</summary>
    sealed class ScreenException : Exception
    {
        public ScreenException(string message) : base(message)
        {
        }
    }
}
