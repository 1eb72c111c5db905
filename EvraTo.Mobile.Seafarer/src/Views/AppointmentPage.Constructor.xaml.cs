/*
 * Constructs the AppointmentPage view, a partial page derived from BaseView whose XAML is compiled
 * ahead of time.
 */
using Telerik.XamarinForms.DataControls.ListView;
using EvraTo.Mobile.Seafarer.Core.Common;
using EvraTo.Mobile.Seafarer.Data.Definitions;
using EvraTo.Mobile.Seafarer.Data.Enums;
using EvraTo.Mobile.Seafarer.Data.Events;
using EvraTo.Mobile.Seafarer.Data.ExternalData;
using EvraTo.Mobile.Seafarer.Data.Responses;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentPage : BaseView
    {
        #region Construtor
        public AppointmentPage()
        {
            // Builds the controls declared in the page's XAML; named elements stay null until this
            // runs, so any later constructor code must come after it.
            this.InitializeComponent();
        }
        #endregion
    }
}
