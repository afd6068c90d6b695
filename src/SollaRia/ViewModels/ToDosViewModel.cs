/*
 * Supplies the to-do list as a fixed set of FlyoutPageItem entries built in the constructor.
 * Nothing is loaded from a service, and this class does not change the list afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

using Acr.UserDialogs;

using Rg.Plugins.Popup.Contracts;

using SollaRia.Models;

using SollaRia.Views;

namespace SollaRia.ViewModels
{
    public class ToDosViewModel : BaseViewModel
    {
        #region Fields

        ObservableCollection<FlyoutPageItem> _allToDos = new ObservableCollection<FlyoutPageItem>();

        #endregion


        #region Properties

        /// <summary>
        /// List of to-do items.
        /// </summary>
        public ObservableCollection<FlyoutPageItem> AllToDos
        {
            get => _allToDos;
            set
            {
                _ = SetProperty(ref _allToDos, value);
            }
        }

        #endregion
        #region Constructor
        /// <summary>
        /// Constructor with required arguments
        /// </summary>
        public ToDosViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation) 
        {
            // Stores the services on the properties inherited from BaseViewModel.
            Navigation = navigation; Dialogs = dialogs; PopupNavigation = popupNavigation;

            // Assigning through the property raises a change notification before any item is
            // added; the Add calls then notify through the collection itself.
            this.AllToDos = new ObservableCollection<FlyoutPageItem>();
            // Twelve entries follow: the same four titles and icons repeated three times, every
            // one with TargetType DashboardPage.
            AllToDos.Add(new FlyoutPageItem{Title = "Document name", IconSource = "web.png", TargetType = typeof(DashboardPage) });
            // The long-title entries use right_arrow.png, and the short-title entries use web.png.
            AllToDos.Add(new FlyoutPageItem { Title = "Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. " , IconSource = "right_arrow.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Trave" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Schoo" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Document name" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. " , IconSource = "right_arrow.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Trave" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Schoo" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Document name" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. " , IconSource = "right_arrow.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Trave" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
            AllToDos.Add(new FlyoutPageItem { Title = "Schoo" , IconSource = "web.png", TargetType = typeof(DashboardPage) });
        }
        #endregion

    }
}
