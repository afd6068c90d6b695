// Stand-in for Xamarin.Forms: Shell (items, tabs, sections with their own page stacks, routes, GoToAsync, navigating events).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// This enum lacks the Unknown, Insert and Remove members that Xamarin.Forms defines, so
    /// RemovePage below raises no navigation of its own.
    /// </summary>
    public enum ShellNavigationSource { Push, Pop, PopToRoot, ShellItemChanged, ShellSectionChanged, ShellContentChanged }

    public class ShellNavigationState
    {
        public ShellNavigationState(string location) => Location = new Uri(location, UriKind.RelativeOrAbsolute);

        public Uri Location { get; }

        public static implicit operator ShellNavigationState(string value) => new ShellNavigationState(value);
    }

    public class ShellNavigatingEventArgs : EventArgs
    {
        public ShellNavigatingEventArgs(ShellNavigationState current, ShellNavigationState target, ShellNavigationSource source)
        {
            Current = current;
            Target = target;
            Source = source;
        }

        public ShellNavigationState Current { get; }
        public ShellNavigationState Target { get; }
        public ShellNavigationSource Source { get; }
        internal bool Cancelled { get; private set; }
        internal int Deferrals;
        internal Action Resume;

        /// <summary>
        /// Cancel always succeeds here, whereas Xamarin.Forms returns false and cancels nothing
        /// when the navigation cannot be cancelled (CanCancel is false).
        /// </summary>
        public bool Cancel()
        {
            Cancelled = true;
            return true;
        }

        public ShellNavigatingDeferral GetDeferral()
        {
            Deferrals++;
            return new ShellNavigatingDeferral(this);
        }
    }

    // Holds a navigation until Complete; then it goes on unless it was cancelled.
    public class ShellNavigatingDeferral
    {
        readonly ShellNavigatingEventArgs args;

        internal ShellNavigatingDeferral(ShellNavigatingEventArgs args) => this.args = args;

        public void Complete()
        {
            if (--args.Deferrals == 0 && !args.Cancelled) args.Resume?.Invoke();
        }
    }

    public static class Routing
    {
        /// <summary>
        /// Registered routes are only stored: nothing in this stub reads them back, whereas
        /// Xamarin.Forms GoToAsync creates the registered page type when it meets such a route.
        /// </summary>
        static readonly Dictionary<string, Type> routes = new Dictionary<string, Type>();
        static int defaults;

        public static void RegisterRoute(string route, Type type)
        {
            lock (routes)
            {
                if (routes.TryGetValue(route, out var existing) && existing != type) throw new ArgumentException($"Duplicated Route: \"{route}\"");
                routes[route] = type;
            }
        }

        internal static string NewDefault(object element) => "D_FAULT_" + element.GetType().Name + System.Threading.Interlocked.Increment(ref defaults);

        internal static bool IsDefault(string route) => route == null || route.StartsWith("D_FAULT_", StringComparison.Ordinal);
    }

    // Shell items of one kind; adding one makes it a logical child of the owner.
    public sealed class ShellElementCollection<T> : ObservableCollection<T> where T : BaseShellItem { }

    public class BaseShellItem : NavigableElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(BaseShellItem), null);
        public static readonly BindableProperty RouteProperty = BindableProperty.Create(nameof(Route), typeof(string), typeof(BaseShellItem), null);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BaseShellItem), true);

        string defaultRoute;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public string Route { get => (string)GetValue(RouteProperty) ?? (defaultRoute ?? (defaultRoute = Routing.NewDefault(this))); set => SetValue(RouteProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

        internal Shell Shell
        {
            get
            {
                for (var e = Parent; e != null; e = e.Parent)
                    if (e is Shell shell) return shell;
                return null;
            }
        }

        internal void Track<T>(ShellElementCollection<T> items, Action firstAdded) where T : BaseShellItem
        {
            items.CollectionChanged += (s, e) =>
            {
                // Only added items are handled, so a removed item stays a logical child here,
                // whereas Xamarin.Forms takes it out of the logical tree.
                foreach (var added in e.NewItems?.Cast<T>() ?? Enumerable.Empty<T>()) AddLogicalChild(added);
                firstAdded();
            };
        }
    }

    public class ShellGroupItem : BaseShellItem { }

    public class ShellContent : BaseShellItem
    {
        /// <summary>
        /// A page comes only from ContentTemplate in this stub; the Xamarin.Forms Content property,
        /// which can hold a page directly, is absent.
        /// </summary>
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ShellContent), null);

        Page created;

        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        // The page this content shows; a template makes it the first time it is needed.
        internal Page Page
        {
            get
            {
                if (created == null && ContentTemplate != null)
                {
                    created = ContentTemplate.CreateContent() as Page
                        ?? throw new InvalidOperationException("ShellContent's ContentTemplate must create a Page");
                    AddLogicalChild(created);
                }
                return created;
            }
        }
    }

    [ContentProperty(nameof(Items))]
    public class ShellSection : ShellGroupItem
    {
        readonly List<Page> stack = new List<Page> { null };
        readonly SectionNavigation impl;
        ShellContent currentItem;

        public ShellSection()
        {
            Items = new ShellElementCollection<ShellContent>();
            Track(Items, () => { if (currentItem == null || !Items.Contains(currentItem)) currentItem = Items.FirstOrDefault(); });
            impl = new SectionNavigation(this);
        }

        public ShellElementCollection<ShellContent> Items { get; }

        public ShellContent CurrentItem
        {
            get => currentItem;
            set
            {
                if (value == currentItem) return;
                var item = Parent as ShellItem;
                var shell = Shell;
                if (shell == null || item == null || shell.CurrentSection != this) { currentItem = value; return; }
                shell.Navigate(item, this, value, null, false, ShellNavigationSource.ShellContentChanged);
            }
        }

        // Xamarin.Forms keeps a null where the root (the content's page) stands.
        public IReadOnlyList<Page> Stack => stack;
        internal INavigation Impl => impl;

        internal Page DisplayedPage => stack.Count > 1 ? stack[stack.Count - 1] : currentItem?.Page;

        internal void SetCurrent(ShellContent content) => currentItem = content;

        internal void PushPage(Page page)
        {
            stack.Add(page);
            AddLogicalChild(page);
        }

        internal void PopPages(int keep)
        {
            while (stack.Count > Math.Max(1, keep))
            {
                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                RemoveLogicalChild(page);
            }
        }

        internal void RemoveFromStack(Page page)
        {
            stack.Remove(page);
            RemoveLogicalChild(page);
        }

        public static implicit operator ShellSection(ShellContent shellContent)
        {
            var section = new ShellSection { Route = "IMPL_" + shellContent.Route };
            section.Items.Add(shellContent);
            return section;
        }

        sealed class SectionNavigation : INavigation
        {
            readonly ShellSection owner;
            public SectionNavigation(ShellSection owner) => this.owner = owner;

            public IReadOnlyList<Page> NavigationStack => owner.stack.ToList();

            public Task PushAsync(Page page) => PushAsync(page, true);

            /// <summary>
            /// The animated argument is ignored here, whereas Xamarin.Forms uses it to animate the
            /// push.
            /// </summary>
            public Task PushAsync(Page page, bool animated)
            {
                if (page == null) throw new ArgumentNullException(nameof(page));
                if (page.Parent != null) throw new InvalidOperationException("Page must not already have a parent.");
                var shell = owner.Shell;
                if (shell == null) owner.PushPage(page);
                else shell.Navigate(owner.Parent as ShellItem, owner, owner.currentItem, new[] { page }, false, ShellNavigationSource.Push);
                return Task.CompletedTask;
            }

            public Task<Page> PopAsync() => PopAsync(true);

            public Task<Page> PopAsync(bool animated)
            {
                if (owner.stack.Count <= 1) return Task.FromResult<Page>(null);
                var top = owner.stack[owner.stack.Count - 1];
                var shell = owner.Shell;
                if (shell == null) owner.PopPages(owner.stack.Count - 1);
                else if (!shell.Pop(owner, owner.stack.Count - 1, ShellNavigationSource.Pop)) return Task.FromResult<Page>(null);
                return Task.FromResult(top);
            }

            public Task PopToRootAsync() => PopToRootAsync(true);

            public Task PopToRootAsync(bool animated)
            {
                var shell = owner.Shell;
                if (shell == null) owner.PopPages(1);
                else shell.Pop(owner, 1, ShellNavigationSource.PopToRoot);
                return Task.CompletedTask;
            }

            public void RemovePage(Page page)
            {
                if (page == null) throw new ArgumentNullException(nameof(page));
                if (!owner.stack.Contains(page)) return;
                if (page == owner.stack[owner.stack.Count - 1]) { PopAsync(false); return; }
                owner.RemoveFromStack(page);
            }
        }
    }

    public class Tab : ShellSection { }

    [ContentProperty(nameof(Items))]
    public class ShellItem : ShellGroupItem
    {
        ShellSection currentItem;

        public ShellItem()
        {
            Items = new ShellElementCollection<ShellSection>();
            Track(Items, () => { if (currentItem == null || !Items.Contains(currentItem)) currentItem = Items.FirstOrDefault(); });
        }

        public ShellElementCollection<ShellSection> Items { get; }

        public ShellSection CurrentItem
        {
            get => currentItem;
            set
            {
                if (value == currentItem) return;
                var shell = Shell;
                if (shell == null || shell.CurrentItem != this) { currentItem = value; return; }
                shell.Navigate(this, value, value?.CurrentItem, null, false, ShellNavigationSource.ShellSectionChanged);
            }
        }

        internal void SetCurrent(ShellSection section) => currentItem = section;
    }

    public class TabBar : ShellItem { }

    [ContentProperty(nameof(Items))]
    public class Shell : Page
    {
        /// <summary>
        /// Of these attached properties only NavBarIsVisible has a static setter here and none is
        /// drawn, whereas Xamarin.Forms gives each a Get and Set method and the shell renders with
        /// them.
        /// </summary>
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static new readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.CreateAttached("ForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TitleColorProperty = BindableProperty.CreateAttached("TitleColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.CreateAttached("DisabledColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty UnselectedColorProperty = BindableProperty.CreateAttached("UnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarBackgroundColorProperty = BindableProperty.CreateAttached("TabBarBackgroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarForegroundColorProperty = BindableProperty.CreateAttached("TabBarForegroundColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarUnselectedColorProperty = BindableProperty.CreateAttached("TabBarUnselectedColor", typeof(Color), typeof(Shell), Color.Default);
        public static readonly BindableProperty TabBarTitleColorProperty = BindableProperty.CreateAttached("TabBarTitleColor", typeof(Color), typeof(Shell), Color.Default);

        ShellItem currentItem;

        public Shell()
        {
            Items = new ShellElementCollection<ShellItem>();
            Items.CollectionChanged += (s, e) =>
            {
                foreach (var added in e.NewItems?.Cast<ShellItem>() ?? Enumerable.Empty<ShellItem>()) AddLogicalChild(added);
                if (currentItem == null || !Items.Contains(currentItem)) currentItem = Items.FirstOrDefault(i => i.IsVisible);
            };
        }

        public static Shell Current => Application.Current?.MainPage as Shell;

        public ShellElementCollection<ShellItem> Items { get; }

        public ShellItem CurrentItem
        {
            get => currentItem;
            set
            {
                if (value == currentItem || value == null) return;
                Navigate(value, value.CurrentItem, value.CurrentItem?.CurrentItem, null, false, ShellNavigationSource.ShellItemChanged);
            }
        }

        internal ShellSection CurrentSection => currentItem?.CurrentItem;

        // The page on screen inside the shell: the top of the current section's stack.
        public Page CurrentPage => CurrentSection?.DisplayedPage;

        public ShellNavigationState CurrentState => StateOf(currentItem, CurrentSection, CurrentSection?.CurrentItem);

        internal override Page ShownChild => CurrentPage;

        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);

        /// <summary>
        /// Only this override hears of a navigation here: there is no Navigating event, and neither
        /// OnNavigated nor a Navigated event follows, as they do in Xamarin.Forms Shell.
        /// </summary>
        protected virtual void OnNavigating(ShellNavigatingEventArgs args) { }

        protected override bool OnBackButtonPressed()
        {
            var page = CurrentPage;
            if (page != null && page.SendBackButtonPressed()) return true;
            var section = CurrentSection;
            if (section != null && section.Stack.Count > 1)
            {
                Pop(section, section.Stack.Count - 1, ShellNavigationSource.Pop);
                return true;
            }
            return base.OnBackButtonPressed();
        }

        // "//route" with the route of a section: the shell shows that section, back at its root.
        public Task GoToAsync(ShellNavigationState state)
        {
            // Only an exact section route is resolved here, whereas Xamarin.Forms also resolves
            // item and content routes, relative and registered routes, ".." and query parameters.
            var route = state.Location.OriginalString.TrimStart('/');
            var section = Items.SelectMany(x => x.Items).FirstOrDefault(x => x.Route == route)
                ?? throw new ArgumentException("unable to figure out route for: " + route, nameof(state));
            var item = (ShellItem)section.Parent;
            Navigate(item, section, section.CurrentItem, null, true, SourceFor(item, section, section.CurrentItem));
            return Task.CompletedTask;
        }

        ShellNavigationSource SourceFor(ShellItem item, ShellSection section, ShellContent content)
        {
            if (item != currentItem) return ShellNavigationSource.ShellItemChanged;
            if (section != CurrentSection) return ShellNavigationSource.ShellSectionChanged;
            if (content != CurrentSection?.CurrentItem) return ShellNavigationSource.ShellContentChanged;
            return ShellNavigationSource.PopToRoot;
        }

        static ShellNavigationState StateOf(ShellItem item, ShellSection section, ShellContent content)
        {
            var parts = new[] { item?.Route, section?.Route, content?.Route }
                .Where(r => r != null && !Routing.IsDefault(r) && !r.StartsWith("IMPL_", StringComparison.Ordinal));
            return new ShellNavigationState("//" + string.Join("/", parts));
        }

        // Runs go now unless a handler cancels; a deferred navigation runs go when its deferrals complete.
        bool Propose(ShellNavigationState target, ShellNavigationSource source, Action go)
        {
            var args = new ShellNavigatingEventArgs(CurrentState, target, source);
            OnNavigating(args);
            if (args.Deferrals > 0) args.Resume = go;
            else if (!args.Cancelled) go();
            return args.Deferrals == 0 && !args.Cancelled;
        }

        // Moves the shell to item/section/content (optionally back to the section's root), then pushes pages; false if cancelled or deferred.
        internal bool Navigate(ShellItem item, ShellSection section, ShellContent content, IList<Page> push, bool toRoot, ShellNavigationSource source)
        {
            return Propose(StateOf(item, section, content), source, () =>
            {
                var oldPage = IsAppeared ? CurrentPage : null;
                currentItem = item;
                if (section != null)
                {
                    item.SetCurrent(section);
                    if (content != null) section.SetCurrent(content);
                    if (toRoot) section.PopPages(1);
                    foreach (var page in push ?? Array.Empty<Page>()) section.PushPage(page);
                }
                Shown(oldPage);
            });
        }

        internal bool Pop(ShellSection section, int keep, ShellNavigationSource source)
        {
            return Propose(StateOf(section.Parent as ShellItem, section, section.CurrentItem), source, () =>
            {
                var oldPage = IsAppeared && section == CurrentSection ? CurrentPage : null;
                section.PopPages(keep);
                Shown(oldPage);
            });
        }

        void Shown(Page oldPage)
        {
            if (!IsAppeared) return;
            var newPage = CurrentPage;
            if (newPage == oldPage) return;
            oldPage?.SendDisappearing();
            newPage?.SendAppearing();
        }
    }
}
