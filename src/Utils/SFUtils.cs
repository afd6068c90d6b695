/*
 * Returns the title of the selected tab in a Syncfusion SfTabView, or an empty string when no tab
 * is selected.
 */
using Syncfusion.XForms.TabView;
using System.Linq;

namespace SollaRia.Utils
{
    public class SFUtils
    {
        public static string GetCurrentTabTitle(SfTabView sfTabView)
        {
            string title = string.Empty;
            // If several tabs report IsSelected, the first in Items order wins.
            var currentTabView = sfTabView.Items.Where(tab => tab.IsSelected).FirstOrDefault();
            if (currentTabView != null)
            {
                title = currentTabView.Title;
            }
            return title;
        }
    }
}
