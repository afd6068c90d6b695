// Stand-in for Xamarin.Forms: pages, navigation stacks (NavigationPage, INavigation) and their appearing/disappearing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        void RemovePage(Page page);
    }

    public static class NavigationStackExtensions
    {
        public static int IndexOf(this IReadOnlyList<Page> stack, Page page)
        {
            for (var i = 0; i < stack.Count; i++)
                if (stack[i] == page) return i;
            return -1;
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);

        bool appeared;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        // True while the page is on screen (between SendAppearing and SendDisappearing).
        internal bool IsAppeared => appeared;

        // The page a container shows now (NavigationPage: its top page; Shell: the page of its current section).
        internal virtual Page ShownChild => null;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        /// <summary>
        /// This stub always reports the press as unhandled. In Xamarin.Forms, a page whose parent
        /// is the Application but which is not its MainPage (a modal page) pops itself and reports
        /// the press handled.
        /// </summary>
        protected virtual bool OnBackButtonPressed() => false;

        /// <summary>
        /// Unlike Xamarin.Forms, this stub raises no Appearing or Disappearing event here or in
        /// SendDisappearing. Only the OnAppearing and OnDisappearing overrides run, followed or
        /// preceded by the shown child.
        /// </summary>
        public void SendAppearing()
        {
            if (appeared) return;
            appeared = true;
            OnAppearing();
            ShownChild?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!appeared) return;
            appeared = false;
            ShownChild?.SendDisappearing();
            OnDisappearing();
        }

        // The hardware back button: true when the page (or its container) handled it.
        public bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => ((ContentPage)b).Swap((View)o, (View)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        void Swap(View oldChild, View newChild)
        {
            RemoveLogicalChild(oldChild);
            AddLogicalChild(newChild);
        }
    }

    // The page stack of a NavigationPage: its top page is the one on screen.
    internal sealed class PageStack
    {
        readonly Action<Element> adopt;
        readonly Action<Element> release;
        readonly List<Page> pages = new List<Page>();

        public PageStack(Action<Element> adopt, Action<Element> release)
        {
            this.adopt = adopt;
            this.release = release;
        }

        public Func<bool> IsShown = () => false;
        public IReadOnlyList<Page> Pages => pages;
        public Page Top => pages.Count == 0 ? null : pages[pages.Count - 1];
        public int Count => pages.Count;

        public void Push(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (page.Parent != null || pages.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            var previous = Top;
            pages.Add(page);
            adopt(page);
            if (!IsShown()) return;
            previous?.SendDisappearing();
            page.SendAppearing();
        }

        public Page Pop()
        {
            var top = Top;
            pages.RemoveAt(pages.Count - 1);
            var shown = IsShown();
            if (shown) top.SendDisappearing();
            release(top);
            if (shown) Top?.SendAppearing();
            return top;
        }

        public void PopTo(int count)
        {
            if (pages.Count <= count) return;
            var top = Top;
            var shown = IsShown();
            if (shown) top.SendDisappearing();
            while (pages.Count > count)
            {
                var page = pages[pages.Count - 1];
                pages.RemoveAt(pages.Count - 1);
                release(page);
            }
            if (shown) Top?.SendAppearing();
        }

        public void Remove(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (!pages.Contains(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
            pages.Remove(page);
            release(page);
        }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        internal readonly PageStack Stack;
        readonly NavigationImpl impl;

        public NavigationPage()
        {
            Stack = new PageStack(AddLogicalChild, RemoveLogicalChild) { IsShown = () => IsAppeared };
            impl = new NavigationImpl(this);
        }

        public NavigationPage(Page root) : this() => Stack.Push(root);

        public Page CurrentPage => Stack.Top;
        public Page RootPage => Stack.Count == 0 ? null : Stack.Pages[0];
        internal INavigation Impl => impl;
        internal override Page ShownChild => CurrentPage;

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (Stack.Count > 1)
            {
                impl.PopAsync(true);
                return true;
            }
            return base.OnBackButtonPressed();
        }

        sealed class NavigationImpl : INavigation
        {
            readonly NavigationPage owner;
            public NavigationImpl(NavigationPage owner) => this.owner = owner;

            public IReadOnlyList<Page> NavigationStack => owner.Stack.Pages.ToList();

            public Task PushAsync(Page page) => PushAsync(page, true);

            /// <summary>
            /// The animated flag is ignored, and the push is complete before the task is returned.
            /// In Xamarin.Forms the task finishes only after the platform renderer has handled the
            /// push.
            /// </summary>
            public Task PushAsync(Page page, bool animated)
            {
                owner.Stack.Push(page);
                return Task.CompletedTask;
            }

            public Task<Page> PopAsync() => PopAsync(true);

            /// <summary>
            /// As with the push, animated is ignored and the pop is done at once. With only the
            /// root left, the result is null, as in Xamarin.Forms.
            /// </summary>
            public Task<Page> PopAsync(bool animated)
            {
                if (owner.Stack.Count <= 1) return Task.FromResult<Page>(null);
                return Task.FromResult(owner.Stack.Pop());
            }

            public Task PopToRootAsync() => PopToRootAsync(true);

            /// <summary>
            /// Animated is ignored and the stack is cut back to its root synchronously, so the
            /// returned task is already complete.
            /// </summary>
            public Task PopToRootAsync(bool animated)
            {
                owner.Stack.PopTo(1);
                return Task.CompletedTask;
            }

            public void RemovePage(Page page)
            {
                if (page == owner.CurrentPage && page == owner.RootPage)
                    throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
                if (page == owner.CurrentPage) { PopAsync(false); return; }
                owner.Stack.Remove(page);
            }
        }
    }

    // What NavigableElement.Navigation hands out: finds, at each call, the stack the element lives in.
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element owner;
        readonly List<Page> detached = new List<Page>();

        public NavigationProxy(Element owner) => this.owner = owner;

        INavigation Inner(out bool inApplication)
        {
            inApplication = false;
            for (var e = owner; e != null; e = e.Parent)
            {
                switch (e)
                {
                    case NavigationPage np: return np.Impl;
                    case ShellSection section: return section.Impl;
                    case Shell shell: return shell.CurrentSection?.Impl;
                    case Application app:
                        inApplication = true;
                        if (app.MainPage is NavigationPage mainNav) return mainNav.Impl;
                        if (app.MainPage is Shell mainShell) return mainShell.CurrentSection?.Impl;
                        return null;
                }
            }
            return null;
        }

        INavigation InnerOrThrow(string what)
        {
            var inner = Inner(out var inApplication);
            if (inner == null && inApplication) throw new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");
            return inner;
        }

        public IReadOnlyList<Page> NavigationStack => Inner(out _)?.NavigationStack ?? detached.ToList();

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var inner = InnerOrThrow("PushAsync");
            if (inner != null) return inner.PushAsync(page, animated);
            detached.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            var inner = InnerOrThrow("PopAsync");
            if (inner != null) return inner.PopAsync(animated);
            if (detached.Count == 0) return Task.FromResult<Page>(null);
            var page = detached[detached.Count - 1];
            detached.RemoveAt(detached.Count - 1);
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            var inner = InnerOrThrow("PopToRootAsync");
            if (inner != null) return inner.PopToRootAsync(animated);
            if (detached.Count > 1) detached.RemoveRange(1, detached.Count - 1);
            return Task.CompletedTask;
        }

        public void RemovePage(Page page)
        {
            var inner = InnerOrThrow("RemovePage");
            if (inner != null) inner.RemovePage(page);
            else detached.Remove(page);
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);

        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }
}
