/*
 * Handles the schedule page's pull-to-refresh gesture by ending the control's pull state and
 * running the view model's refresh command.
 */
using System;
using Telerik.XamarinForms.DataControls.PullToRefresh;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : BaseViewMasterDetail
    {
        private void onRefresh(object sender, EventArgs e)
        {
            PullToRefresh pullToRefresh = (PullToRefresh)sender;
            // The pull state is cleared before the refresh command runs.
            pullToRefresh.IsPullActive = false;

            // The cast throws InvalidCastException if BindingContext is not a
            // SchedulePageViewModel.
            SchedulePageViewModel viewModel = (SchedulePageViewModel)BindingContext;
            viewModel.onRefreshCommand.Execute(null);
        }
    }
}
