/*
 * Code-behind for a page whose layout is defined in compiled XAML, extending BaseViewMasterDetail;
 * its constructor loads that markup.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseOverviewPage : BaseViewMasterDetail
    {
        public ExpenseOverviewPage()
        {
            // InitializeComponent builds the controls declared in the XAML, so it must run before
            // any code touches them.
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
    }
}
