/*
 * Wraps Xamarin.Forms INavigation calls for pushing and popping pages and for pruning the page
 * stack. The two redirect helpers push the destination page without animation first and only then
 * remove pages beneath it, so the destination is already on top while the others are taken out.
 * Push failures in PushAsync go to Utils.HandleError instead of reaching the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SollaRia.Utils
{
    public class NavigationUtils
    {
        public static async Task PushAsync(INavigation Navigation, Page page, bool animated)
        {
            try
            { await Navigation?.PushAsync(page, animated); }
            catch (Exception ex)
            { await Utils.HandleError(ex); }
        }
        /// <summary>
        /// Runs only when more than two pages are stacked. It pushes lastPage, then removes every
        /// page except the root and the new top: [A,B,C] plus D becomes [A,D]. Being async void, it
        /// cannot be awaited by callers.
        /// </summary>
        public static async void RedirectToLastPageAndRmvAllPagesFrmMain(INavigation Navigation, ContentPage lastPage)
        {
            if (Navigation.NavigationStack.Count > 2)
            {
                await Navigation?.PushAsync(lastPage, false);
                var first = Navigation?.NavigationStack.First();
                var last = Navigation?.NavigationStack.Last();
                // ToList takes a snapshot, so RemovePage does not change the collection while it
                // is being enumerated.
                foreach (var page in Navigation?.NavigationStack.Where(c => c != first && c != last).ToList())
                {
                    Navigation?.RemovePage(page);
                }
            }
        }
        /// <summary>
        /// Removes only the pages strictly between firstPage and the newly pushed lastPage, so
        /// firstPage is expected to be on the stack. With [A,B,C] and firstPage A, pushing D gives
        /// indexes 0 and 3, and GetRange(1, 2) removes B and C, leaving [A,D].
        /// </summary>
        public static async void RedirectToLastPageAndRmvAllPagesInBetween(INavigation Navigation, ContentPage firstPage, ContentPage lastPage)
        {
            if (Navigation?.NavigationStack.Count > 2)
            {
                await Navigation?.PushAsync(lastPage, false);
                var getIndex1 = Navigation.NavigationStack.IndexOf(firstPage);
                var getIndex2 = Navigation.NavigationStack.IndexOf(lastPage);
                foreach (var page in Navigation?.NavigationStack?.ToList().GetRange(getIndex1 + 1, getIndex2 - getIndex1 - 1).ToList())
                {
                    Navigation?.RemovePage(page);
                }
            }
        }
        /// <summary>
        /// Keeps removing the bottom page until one page remains, so the current top page becomes
        /// the only page and back navigation has nowhere to go.
        /// </summary>
        public static void RemovePreviousPages(INavigation Navigation)
        {
            while (Navigation != null && Navigation.NavigationStack.Count > 1)
            {
                Navigation?.RemovePage(Navigation?.NavigationStack[0]);
            }
        }
        /// <summary>
        /// When isPopToRoot is true, every page above the root is popped with default animation.
        /// Otherwise one page is popped without animation.
        /// </summary>
        public static async Task Pop(INavigation Navigation, bool isPopToRoot)
        {
            if (isPopToRoot)
            { await Navigation?.PopToRootAsync(); }
            else
            { await Navigation?.PopAsync(false); }
        }
    }
}
