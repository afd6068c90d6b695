// Stand-in for Rg.Plugins.Popup's PopupNavigation: the stack of popups over the screen; pushing shows a popup, popping closes it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    class PopupStackNavigation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        /// <summary>
        /// animate is ignored and the returned task is already complete, unlike Rg.Plugins.Popup,
        /// which animates the popup in.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (stack.Contains(page))
                throw new InvalidOperationException("The popup is already shown.");
            stack.Add(page);
            page.Parent = Xamarin.Forms.Application.Current?.MainPage; // its Navigation is the one of the page under it
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("There is no popup to close.");
            Remove(stack[stack.Count - 1]);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                Remove(stack[stack.Count - 1]);
            return Task.CompletedTask;
        }

        void Remove(PopupPage page)
        {
            stack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
