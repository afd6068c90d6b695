// Stand-in for Xamarin.Forms: Shell (items, tabs, sections with their own page stacks, routes, GoToAsync, navigating events).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum ShellNavigationSource { Unknown, Push, Pop, PopToRoot, Insert, Remove, ShellItemChanged, ShellSectionChanged, ShellContentChanged }

    public class ShellNavigationState
    {
        public ShellNavigationState() { }
        public ShellNavigationState(string location) => Location = new Uri(location, UriKind.RelativeOrAbsolute);
        public ShellNavigationState(Uri location) => Location = location;

        public Uri Location { get; }

        public static implicit operator ShellNavigationState(string value) => new ShellNavigationState(value);
        public static implicit operator ShellNavigationState(Uri value) => new ShellNavigationState(value);
        public override string ToString() => Location?.ToString();
    }

    public class ShellNavigatingEventArgs : EventArgs
    {
        public ShellNavigatingEventArgs(ShellNavigationState current, ShellNavigationState target, ShellNavigationSource source, bool canCancel)
        {
            Current = current;
            Target = target;
            Source = source;
            CanCancel = canCancel;
        }

        public ShellNavigationState Current { get; }
        public ShellNavigationState Target { get; }
        public ShellNavigationSource Source { get; }
        public bool CanCancel { get; }
        public bool Cancelled { get; private set; }

        public bool Cancel()
        {
            if (!CanCancel) return false;
            Cancelled = true;
            return true;
        }
    }

    public static class Routing
    {
        static readonly Dictionary<string, Type> routes = new Dictionary<string, Type>();
        static int defaults;

        public static void RegisterRoute(string route, Type type)
        {
            if (string.IsNullOrWhiteSpace(route)) throw new ArgumentNullException(nameof(route), "Route cannot be an empty string");
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (route.StartsWith("/")) throw new ArgumentException("Route cannot start with '/'", nameof(route));
            lock (routes)
            {
                if (routes.TryGetValue(route, out var existing) && existing != type) throw new ArgumentException($"Duplicated Route: \"{route}\"");
                routes[route] = type;
            }
        }

        public static void UnRegisterRoute(string route)
        {
            lock (routes) routes.Remove(route);
        }

        internal static Type Find(string route)
        {
            lock (routes) return routes.TryGetValue(route, out var type) ? type : null;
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
                if (e.Action != NotifyCollectionChangedAction.Reset)
                    foreach (var old in e.OldItems?.Cast<T>() ?? Enumerable.Empty<T>()) RemoveLogicalChild(old);
                foreach (var gone in LogicalChildren.OfType<T>().Where(c => !items.Contains(c)).ToList()) RemoveLogicalChild(gone);
                foreach (var added in e.NewItems?.Cast<T>() ?? Enumerable.Empty<T>()) AddLogicalChild(added);
                firstAdded();
            };
        }
    }

    public class ShellGroupItem : BaseShellItem { }

    [ContentProperty(nameof(Content))]
    public class ShellContent : BaseShellItem
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(object), typeof(ShellContent), null,
            propertyChanged: (b, o, n) => ((ShellContent)b).Swap(o as Element, n as Element));
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ShellContent), null);

        Page created;

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        // The page this content shows; a template makes it the first time it is needed.
        internal Page Page
        {
            get
            {
                if (Content is Page page) return page;
                if (created == null && ContentTemplate != null)
                {
                    created = ContentTemplate.CreateContent() as Page
                        ?? throw new InvalidOperationException("ShellContent's ContentTemplate must create a Page");
                    AddLogicalChild(created);
                }
                return created;
            }
        }

        void Swap(Element oldChild, Element newChild)
        {
            RemoveLogicalChild(oldChild);
            AddLogicalChild(newChild);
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

        internal IEnumerable<string> PushedRoutes => stack.Skip(1).Select(p => p.ShellRoute);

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

        public static implicit operator ShellItem(ShellSection shellSection)
        {
            var item = new ShellItem { Route = "IMPL_" + shellSection.Route };
            item.Items.Add(shellSection);
            return item;
        }

        public static implicit operator ShellItem(ShellContent shellContent) => (ShellSection)shellContent;
    }

    public class TabBar : ShellItem { }

    public class FlyoutItem : ShellItem { }

    [ContentProperty(nameof(Items))]
    public class Shell : Page
    {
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
                if (e.Action != NotifyCollectionChangedAction.Reset)
                    foreach (var old in e.OldItems?.Cast<ShellItem>() ?? Enumerable.Empty<ShellItem>()) RemoveLogicalChild(old);
                foreach (var gone in LogicalChildren.OfType<ShellItem>().Where(c => !Items.Contains(c)).ToList()) RemoveLogicalChild(gone);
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

        public ShellNavigationState CurrentState => StateOf(currentItem, CurrentSection, CurrentSection?.CurrentItem, CurrentSection?.PushedRoutes);

        internal override Page ShownChild => CurrentPage;

        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);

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

        public Task GoToAsync(ShellNavigationState state) => GoToAsync(state, true);

        public Task GoToAsync(ShellNavigationState state, bool animate)
        {
            var uri = state?.Location?.OriginalString ?? throw new ArgumentNullException(nameof(state));
            var segments = uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (uri.StartsWith("//", StringComparison.Ordinal))
            {
                ShellItem item = null;
                ShellSection section = null;
                ShellContent content = null;
                var i = 0;
                for (; i < segments.Count; i++)
                {
                    var seg = segments[i];
                    if (item == null)
                    {
                        item = Items.FirstOrDefault(x => x.Route == seg);
                        if (item == null)
                        {
                            section = Items.SelectMany(x => x.Items).FirstOrDefault(x => x.Route == seg);
                            if (section == null)
                            {
                                content = Items.SelectMany(x => x.Items).SelectMany(x => x.Items).FirstOrDefault(x => x.Route == seg);
                                section = content?.Parent as ShellSection;
                            }
                            item = section?.Parent as ShellItem;
                            if (item == null) throw new ArgumentException("unable to figure out route for: " + uri, nameof(state));
                        }
                    }
                    else if (section == null && item.Items.FirstOrDefault(x => x.Route == seg) is ShellSection s) section = s;
                    else if (content == null && (section ?? item.CurrentItem)?.Items.FirstOrDefault(x => x.Route == seg) is ShellContent c) { section = section ?? item.CurrentItem; content = c; }
                    else break;
                }
                if (item == null) throw new ArgumentException("unable to figure out route for: " + uri, nameof(state));
                section = section ?? item.CurrentItem;
                content = content ?? section?.CurrentItem;
                var pages = segments.Skip(i).Select(CreateRoutePage).ToList();
                Navigate(item, section, content, pages, true, SourceFor(item, section, content, pages.Count));
                return Task.CompletedTask;
            }
            var current = CurrentSection ?? throw new InvalidOperationException("Shell has no current section");
            if (segments.All(s => s == ".."))
            {
                Pop(current, Math.Max(1, current.Stack.Count - segments.Count), segments.Count == 1 ? ShellNavigationSource.Pop : ShellNavigationSource.PopToRoot);
                return Task.CompletedTask;
            }
            var pushed = segments.Select(CreateRoutePage).ToList();
            Navigate(currentItem, current, current.CurrentItem, pushed, false, ShellNavigationSource.Push);
            return Task.CompletedTask;
        }

        static Page CreateRoutePage(string route)
        {
            var type = Routing.Find(route) ?? throw new ArgumentException("unable to figure out route for: " + route);
            var page = (Page)Activator.CreateInstance(type);
            page.ShellRoute = route;
            return page;
        }

        ShellNavigationSource SourceFor(ShellItem item, ShellSection section, ShellContent content, int pushes)
        {
            if (item != currentItem) return ShellNavigationSource.ShellItemChanged;
            if (section != CurrentSection) return ShellNavigationSource.ShellSectionChanged;
            if (content != CurrentSection?.CurrentItem) return ShellNavigationSource.ShellContentChanged;
            if (pushes > 0) return ShellNavigationSource.Push;
            return ShellNavigationSource.PopToRoot;
        }

        static ShellNavigationState StateOf(ShellItem item, ShellSection section, ShellContent content, IEnumerable<string> pushed)
        {
            var parts = new[] { item?.Route, section?.Route, content?.Route }
                .Where(r => r != null && !Routing.IsDefault(r) && !r.StartsWith("IMPL_", StringComparison.Ordinal))
                .Concat((pushed ?? Enumerable.Empty<string>()).Where(r => r != null));
            return new ShellNavigationState("//" + string.Join("/", parts));
        }

        bool Propose(ShellNavigationState target, ShellNavigationSource source)
        {
            var args = new ShellNavigatingEventArgs(CurrentState, target, source, true);
            OnNavigating(args);
            return !args.Cancelled;
        }

        // Moves the shell to item/section/content (optionally back to the section's root), then pushes pages; false if cancelled.
        internal bool Navigate(ShellItem item, ShellSection section, ShellContent content, IList<Page> push, bool toRoot, ShellNavigationSource source)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var routes = (toRoot || section != CurrentSection ? Enumerable.Empty<string>() : section?.PushedRoutes ?? Enumerable.Empty<string>())
                .Concat(push?.Select(p => p.ShellRoute) ?? Enumerable.Empty<string>());
            if (!Propose(StateOf(item, section, content, routes), source)) return false;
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
            return true;
        }

        internal bool Pop(ShellSection section, int keep, ShellNavigationSource source)
        {
            var routes = section.PushedRoutes.Take(Math.Max(0, keep - 1));
            if (!Propose(StateOf(section.Parent as ShellItem, section, section.CurrentItem, routes), source)) return false;
            var oldPage = IsAppeared && section == CurrentSection ? CurrentPage : null;
            section.PopPages(keep);
            Shown(oldPage);
            return true;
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
