/*
 * Shows the accommodation quality survey info page, bound to a caller-supplied dashboard view
 * model, and hands a tap on to that view model's GotoQQPage, logging each tap.
 */
using System;
using System.Collections.Generic;
using SollaRia.i18n;
using SollaRia.Utils;
using SollaRia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.QualityQuestionnaire
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QQInfoPage : ContentPage
    {
        private ViewModels.DashboardViewModel ViewModel;
        public QQInfoPage(DashboardViewModel VM)
        {            
            InitializeComponent();
            topNavBar.Init(this, hasBackButton: true, AppResource.ACCOMMODATION_QUALITY_SURVEY);
            ViewModel = VM;            
            BindingContext = ViewModel;
        }

        /// <summary>
        /// True only while ViewModel.GotoQQPage runs, so a tap arriving during that call returns
        /// early.
        /// </summary>
        public bool canGotoQQpage = false;
        private void GotoQQPage(object sender, EventArgs e)
        {
            // Logged before the guard, so blocked taps are recorded too, with the flag value
            // "True".
            AppCenterUtils.TrackEvent($"{nameof(QQInfoPage)}.{nameof(GotoQQPage)}", new Dictionary<string, string>() { { nameof(canGotoQQpage), canGotoQQpage.ToString() } });
            if (canGotoQQpage) return;
            canGotoQQpage = true;
            ViewModel.GotoQQPage();
            canGotoQQpage = false;
        }
    }
}
