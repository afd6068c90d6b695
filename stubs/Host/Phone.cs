// Stand-in for the phone: what the Android head project does to start the app, the screen (a text print of what is on top)
// and the finger (typed commands). Program reads the commands from standard input; the tests drive the same class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using SollaRia.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SollaRia.Host
{
    public sealed class Phone : IDisposable
    {
        public const string Commands = "show | tap NAME|TEXT | type NAME TEXT | pick NAME INDEX | back | network on|off | photo PATH | go NAME URL | token TOKEN | quit";

        int requestsSeen, storeSeen;

        readonly UiLoop loop = new UiLoop();

        /// <summary>Starts the app as the phone does: Forms.Init, the platform services, new App(), OnStart.</summary>
        public static Phone Start()
        {
            HttpWatch.Start();
            SwitchedOff();
            var phone = new Phone();
            phone.requestsSeen = PlatformRequests.Items.Count;
            phone.storeSeen = AppStore.Requests;
            phone.loop.Invoke(() =>
            {
                Forms.Init();
                DependencyService.Register<ILocale, Locale>();
                DependencyService.Register<IOpenAppStore, AppStore>();
                DependencyService.Register<IPostNotificationPermissionService, NotificationPermission>();
                // A new process starts in the phone's language, and the app's language state is built anew from the saved setting.
                new Locale().SetLocale();
                new SollaRia.Utils.i18n.LanguageManager();
                new App().SendStart();
            });
            phone.WaitIdle();
            return phone;
        }

        // A new start finds nothing of a previous run in this process on the screen (as a new process would), only the saved settings.
        static void SwitchedOff()
        {
            foreach (var dialog in UserDialogs.Pending.ToList()) dialog.Answer(dialog.Buttons.Last());
            UserDialogs.Instance.HideLoading();
            PopupNavigation.Instance.PopAllAsync(false);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            Plugin.Settings.CrossSettings.Reset();
            // The handlers of the app that ran before are gone with its process.
            Forget(typeof(Connectivity), null, nameof(Connectivity.ConnectivityChanged));
            Forget(CrossFirebasePushNotification.Current.GetType(), CrossFirebasePushNotification.Current, "OnTokenRefresh");
            Forget(typeof(MessagingCenter), null, "subscriptions");
        }

        static void Forget(Type type, object owner, string field)
        {
            var info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            if (info?.GetValue(owner) is IDictionary all) lock (all) all.Clear();
            else info?.SetValue(owner, null);
        }

        void WaitIdle()
        {
            bool waitsForUser() => UserDialogs.Pending.Count > 0 || PopupNavigation.Instance.PopupStack.Count > 0;
            // A loading indicator left on screen means the app is still at work, on a timer the loop does not see: a person waits for it.
            var end = DateTime.UtcNow.AddSeconds(5);
            while (loop.WaitIdle(waitsForUser) && UserDialogs.IsLoading && !waitsForUser() && DateTime.UtcNow < end) System.Threading.Thread.Sleep(20);
        }

        /// <summary>Runs one typed command and answers with the screen, or with what went wrong.</summary>
        public string Do(string line)
        {
            var words = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return Show();
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "show": break;
                    case "tap": Run(() => Tap(Rest(words, 1))); break;
                    case "type": Run(() => Type(Arg(words, 1), words.Length > 2 ? words[2] : "")); break;
                    case "pick":
                        // The index is the last word; the name before it may hold spaces (a caption).
                        var rest = Rest(words, 1);
                        var cut = rest.LastIndexOf(' ') is var c && c > 0 ? c : throw Usage();
                        Run(() => Pick(rest.Substring(0, cut), int.Parse(rest.Substring(cut + 1))));
                        break;
                    case "back": Run(Back); break;
                    case "network": Run(() => Connectivity.SetNetworkAccess(Arg(words, 1) == "off" ? NetworkAccess.None : NetworkAccess.Internet)); break;
                    case "photo": CrossMedia.NextPhotoPath = FilePicker.NextFile = Rest(words, 1); return "next photo: " + Rest(words, 1);
                    case "go": Run(() => Find<WebView>(Arg(words, 1)).SendNavigating(words.Length > 2 ? words[2] : "")); break;
                    case "token": Run(() => CrossFirebasePushNotification.SendTokenRefresh(Rest(words, 1))); break;
                    default: return "commands: " + Commands;
                }
            }
            catch (Exception e)
            {
                return "! " + (e.InnerException ?? e).Message + Environment.NewLine + Show();
            }
            return Show();
        }

        static ArgumentException Usage() => new ArgumentException("commands: " + Commands);

        static string Arg(string[] words, int i) => i < words.Length ? words[i] : throw Usage();

        static string Rest(string[] words, int i) => i < words.Length ? string.Join(" ", words.Skip(i)).Trim() : throw Usage();

        /// <summary>Runs the action on the UI thread, then waits until the app has done what it started.</summary>
        public void Run(Action action)
        {
            loop.Invoke(action);
            WaitIdle();
        }

        // ---- what is on top ----

        public Page CurrentPage
        {
            get
            {
                Page page = Application.Current?.MainPage;
                while (true)
                {
                    if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                    else if (page is Shell shell && shell.CurrentPage != null) page = shell.CurrentPage;
                    else return page;
                }
            }
        }

        Page TopPopup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        PendingDialog Dialog => UserDialogs.Pending.LastOrDefault();

        Element TopLayer => (Element)TopPopup ?? CurrentPage;

        // ---- the screen ----

        public string Show()
        {
            var text = new StringBuilder();
            var opened = PlatformRequests.Items.Skip(requestsSeen).ToList();
            requestsSeen += opened.Count;
            foreach (var request in opened) text.AppendLine("opened " + request);
            if (AppStore.Requests > storeSeen) text.AppendLine("opened store: the app's page");
            storeSeen = AppStore.Requests;
            if (UserDialogs.IsLoading) text.AppendLine("(loading " + UserDialogs.LoadingTitle + ")");
            if (TopPopup == null && Dialog != null)
            {
                text.AppendLine("== dialog " + Dialog);
                return text.ToString();
            }
            var top = TopLayer;
            if (top == null) return text.Append("(nothing on screen)").ToString();
            text.AppendLine("== " + (TopPopup != null ? "popup " : "") + top.GetType().Name + (top is Page p && !string.IsNullOrEmpty(p.Title) ? " \"" + p.Title + "\"" : ""));
            if (Dialog != null) text.AppendLine("(dialog " + Dialog + ")");
            var names = Names(top);
            foreach (var element in Visible(top))
            {
                var shown = Describe(element);
                if (shown == null) continue;
                names.TryGetValue(element, out var name);
                text.AppendLine("  " + element.GetType().Name + (name != null ? " " + name : "") + ": " + shown);
            }
            if (TopPopup == null && Application.Current?.MainPage is Shell shell && shell.CurrentItem != null)
                text.AppendLine("tabs: " + string.Join(" | ", shell.CurrentItem.Items.Where(s => s.IsVisible)
                    .Select(s => (s == shell.CurrentItem.CurrentItem ? "*" : "") + s.Title + Badge(s))));
            return text.ToString();
        }

        static string Badge(ShellSection section) =>
            SollaRia.CustomRenderers.Badge.GetText(section) is string s && s.Length > 0 ? " (" + s + ")" : "";

        /// <summary>The visible elements under the root, in tree order.</summary>
        public static IEnumerable<Element> Visible(Element root)
        {
            foreach (var child in root.LogicalChildren)
            {
                if (child is VisualElement v && !v.IsVisible) continue;
                yield return child;
                foreach (var inner in Visible(child)) yield return inner;
            }
        }

        /// <summary>x:Name of the elements: the named fields of the app's own views on the way down, and StyleId.</summary>
        static Dictionary<Element, string> Names(Element root)
        {
            var names = new Dictionary<Element, string>();
            foreach (var owner in new[] { root }.Concat(Visible(root)).Where(e => e.GetType().Assembly == typeof(App).Assembly))
                for (var type = owner.GetType(); type != null && type.Assembly == typeof(App).Assembly; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) is Element e && !names.ContainsKey(e))
                            names[e] = field.Name;
            foreach (var e in Visible(root))
                if (!names.ContainsKey(e) && !string.IsNullOrEmpty(e.StyleId)) names[e] = e.StyleId;
            return names;
        }

        /// <summary>What a person reads on the element, or null when it shows no text of its own.</summary>
        static string Describe(Element element)
        {
            switch (element)
            {
                case Entry entry: return "[" + entry.Text + "]" + (string.IsNullOrEmpty(entry.Text) && !string.IsNullOrEmpty(entry.Placeholder) ? " (" + entry.Placeholder + ")" : "");
                case Editor editor: return "[" + editor.Text + "]" + (string.IsNullOrEmpty(editor.Text) && !string.IsNullOrEmpty(editor.Placeholder) ? " (" + editor.Placeholder + ")" : "");
                case Label label: return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                        : label.TextType == TextType.Html ? Html(label.Text) : Empty(label.Text);
                case Switch toggle: return toggle.IsToggled ? "on" : "off";
                case DatePicker date: return date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case WebView web: return Empty((web.Source as UrlWebViewSource)?.Url);
                case Syncfusion.SfRating.XForms.SfRating stars: return stars.Value + " stars" + (stars.IsEnabled ? "" : " (read-only)");
                case Syncfusion.SfPdfViewer.XForms.SfPdfViewer pdf: return Pdf(pdf.InputFileStream as System.IO.MemoryStream);
            }
            var parts = new List<string>();
            foreach (var name in new[] { "Text", "Hint", "SelectedItemText", "Title" })
                if (TextOf(element, name) is string s) { parts.Add(s); break; }
            if (element.GetType().GetProperty("IsChecked")?.GetValue(element) is bool isChecked) parts.Insert(0, isChecked ? "[x]" : "[ ]");
            if (element.GetType().GetProperty("HasError")?.GetValue(element) is true && TextOf(element, "ErrorText") is string error) parts.Add("! " + error);
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }

        // What a PDF viewer shows: the pages and the strings their text operators draw.
        static string Pdf(System.IO.MemoryStream document)
        {
            if (document == null) return null;
            var text = Encoding.Latin1.GetString(document.ToArray());
            if (!text.StartsWith("%PDF")) return "(not a PDF)";
            var lines = Regex.Matches(text, @"\(((?:\\.|[^\\)])*)\)\s*Tj").Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1"));
            return "PDF, " + Regex.Matches(text, @"/Type\s*/Page\b").Count + " page(s): " + string.Join(" ", lines);
        }

        // What the phone shows of an Html text: <br> breaks the line (the next lines indented under the first), other tags are left out.
        static string Html(string html)
        {
            var text = Regex.Replace(Regex.Replace((html ?? "").Replace("\n", " "), @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "");
            text = WebUtility.HtmlDecode(text).Trim();
            return text.Length == 0 ? null : string.Join(Environment.NewLine + "    ", text.Split('\n').Select(l => l.Trim()));
        }

        static string TextOf(object target, string property)
        {
            var info = target.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance);
            return info == null || info.GetIndexParameters().Length > 0 ? null : Empty(info.GetValue(target) as string);
        }

        static string Empty(string text) => string.IsNullOrWhiteSpace(text) ? null : text.Replace("\n", " ").Trim();

        // ---- the finger ----

        /// <summary>The visible element with that x:Name, else the first one whose text is (or holds) that text, else of that type, else an icon of that file name.</summary>
        public Element Find(string nameOrText, Func<Element, bool> usable = null)
        {
            var top = TopLayer ?? throw new InvalidOperationException("nothing on screen");
            var names = Names(top);
            var all = new[] { top }.Concat(Visible(top)).Where(e => usable == null || usable(e)).ToList();
            Element Match(string key, int nth)
            {
                foreach (var way in new Func<Element, bool>[] { e => names.TryGetValue(e, out var n) && n == key,
                    e => string.Equals(Describe(e)?.Trim(), key, StringComparison.OrdinalIgnoreCase),
                    e => Describe(e)?.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0, e => e.GetType().Name == key,
                    e => string.Equals(Icon(e), key, StringComparison.OrdinalIgnoreCase) })
                    if (all.Where(way).ToList() is var found && found.Count >= nth) return found[nth - 1];
                return null;
            }
            // "NAME#N": the N-th element that answers to NAME (the second radio button of a form...).
            var hash = nameOrText.LastIndexOf('#');
            return Match(nameOrText, 1)
                ?? (hash > 0 && int.TryParse(nameOrText.Substring(hash + 1), out var nth) && nth > 0 ? Match(nameOrText.Substring(0, hash), nth) : null)
                ?? throw new InvalidOperationException("nothing called " + nameOrText + " on screen");
        }

        // An icon is known by its picture: the file name of an image's source (e.g. "logout", "web").
        static string Icon(Element e) => e.GetType().GetProperty("Source")?.GetValue(e) switch
        {
            FileImageSource file when !string.IsNullOrEmpty(file.File) => System.IO.Path.GetFileNameWithoutExtension(file.File),
            // resource://SollaRia.Resources.Info.svg is the picture "Info"
            FFImageLoading.Forms.EmbeddedResourceImageSource res when res.Uri != null => System.IO.Path.GetFileNameWithoutExtension(res.Uri.OriginalString).Split('.').Last(),
            _ => null,
        };

        T Find<T>(string nameOrText) where T : class => Find(nameOrText) as T ?? throw new InvalidOperationException(nameOrText + " is no " + typeof(T).Name);

        void Tap(string nameOrText)
        {
            var dialog = Dialog;
            if (dialog != null && TopPopup == null)
            {
                var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, nameOrText, StringComparison.OrdinalIgnoreCase))
                    ?? throw new InvalidOperationException("the dialog has no button " + nameOrText);
                dialog.Answer(button);
                return;
            }
            if (TopPopup == null && Application.Current?.MainPage is Shell shell && shell.CurrentItem != null)
            {
                var section = shell.CurrentItem.Items.FirstOrDefault(s => s.IsVisible && string.Equals(s.Title, nameOrText, StringComparison.OrdinalIgnoreCase));
                if (section != null && TryFind(nameOrText) == null) { shell.CurrentItem.CurrentItem = section; return; }
            }
            TapElement(Find(nameOrText));
        }

        Element TryFind(string nameOrText)
        {
            try { return Find(nameOrText); } catch (InvalidOperationException) { return null; }
        }

        static void TapElement(Element element)
        {
            switch (element)
            {
                case Button button: button.SendClicked(); return;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
            }
            if (Call(element, "SendClicked") || Call(element, "SendChecked") || Call(element, "SendTapped")) return;
            // A tab or a chip: its container selects it.
            if (element.Parent != null && Call(element.Parent, "SendSelection", element)) return;
            if (element.GetType().GetProperty("IsChecked") is PropertyInfo isChecked && isChecked.CanWrite && isChecked.PropertyType == typeof(bool))
            {
                isChecked.SetValue(element, !(bool)isChecked.GetValue(element));
                return;
            }
            // The nearest tap gesture on the way up, as a touch goes to the view under the finger.
            for (var e = element; e != null; e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            throw new InvalidOperationException(element.GetType().Name + " does not react to a tap");
        }

        static bool Call(object target, string method, params object[] args)
        {
            var info = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length
                    && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
            if (info == null) return false;
            info.Invoke(target, args);
            return true;
        }

        void Type(string name, string text)
        {
            // One types into a field, never into a caption that happens to hold the same words.
            var element = Find(name, e => !(e is Label));
            var input = element is InputView ? element : Visible(element).FirstOrDefault(e => e is InputView) ?? element;
            // A date is picked in the dialog the picker opens: focused while it is open, unfocused once it is closed.
            if (input is DatePicker date) { date.SendFocused(); date.Date = DateTime.Parse(text, CultureInfo.InvariantCulture); date.SendUnfocused(); return; }
            var visual = input as VisualElement;
            visual?.SendFocused();
            var property = input.GetType().GetProperty("Text") ?? throw new InvalidOperationException(name + " takes no text");
            // "\n" in the text is the Enter key: a new line in an editor.
            property.SetValue(input, text.Replace("\\n", "\n"));
            visual?.SendUnfocused();
        }

        void Pick(string name, int index)
        {
            var element = Find(name);
            // A field named by its caption (a text input layout's hint): the finger picks in the drop-down it holds.
            if (element.GetType().GetProperty("InputView")?.GetValue(element) is Element input) element = input;
            if (Call(element, "SendSelection", index) || Call(element, "SendPosition", index) || Call(element, "SendValue", (double)index)) return;
            var items = Visible(element).Where(e => e.Parent == element).ToList();
            if (items.Count == 0) items = FirstItems(element);
            if (index < 0 || index >= items.Count) throw new InvalidOperationException(name + " has " + items.Count + " items");
            var item = items[index];
            var target = new[] { item }.Concat(Visible(item)).FirstOrDefault(e => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? item;
            TapElement(target);
        }

        // Lists wrap their items in one container: the items are the first level that holds more than one child, or the only one.
        static List<Element> FirstItems(Element element)
        {
            var level = element.LogicalChildren.ToList();
            while (level.Count == 1 && level[0].LogicalChildren.Count > 0) level = level[0].LogicalChildren.ToList();
            return level.Where(e => !(e is VisualElement v) || v.IsVisible).ToList();
        }

        void Back()
        {
            var popup = TopPopup;
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync(false);
                return;
            }
            if (Dialog != null) { Dialog.Answer(false); return; }
            Application.Current?.MainPage?.SendBackButtonPressed();
        }

        public void Dispose()
        {
            WaitIdle();
            loop.Dispose();
        }
    }

    /// <summary>The phone's language setting (ILocale of the head project).</summary>
    public sealed class Locale : ILocale
    {
        // A phone always has a language; a machine without one (no LANG) stands for an English phone.
        static readonly CultureInfo system = CultureInfo.CurrentUICulture.Name.Length > 0 ? CultureInfo.CurrentUICulture : new CultureInfo("en-GB");

        public string GetCurrent() => CultureInfo.CurrentUICulture.Name;

        public void SetLocale() => Use(system);

        public void OverideLocale(string lang) => Use(new CultureInfo(lang));

        static void Use(CultureInfo culture)
        {
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }

    /// <summary>The store app: the phone only records that it was asked to open it.</summary>
    public sealed class AppStore : IOpenAppStore
    {
        public static int Requests { get; private set; }

        public void OpenAppStore()
        {
            Requests++;
        }
    }

    /// <summary>The notification permission dialog of Android 13: granted.</summary>
    public sealed class NotificationPermission : IPostNotificationPermissionService
    {
        /// <summary>
        /// The user can refuse this permission on a real phone, but here it is always granted at
        /// once, so the app's path for a refused permission never runs.
        /// </summary>
        public System.Threading.Tasks.Task<bool> CheckAndRequestPermissions() => System.Threading.Tasks.Task.FromResult(true);
    }
}
