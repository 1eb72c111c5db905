/*
 * Defines the parameterless constructor of the partial SeafarerTravelDetailsPage, a
 * BaseViewMasterDetail page compiled from XAML, which only builds the page's markup.
 */
namespace EvraTo.Mobile.Seafarer.Views
{
    using Prism.Commands;
    using Prism.Navigation;
    using EvraTo.Mobile.Seafarer.ViewModels;
    using EvraTo.Mobile.Seafarer.Features.HighlightEntry;
    using EvraTo.Mobile.Seafarer.Services;
    using EvraTo.Mobile.Seafarer.Models;
    using SelectableMenuMasterPageLib;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Essentials;
    using EvraTo.Mobile.Seafarer.Extensions.BackEvent;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using EvraTo.Mobile.Seafarer.Dialogs;
    using IImage = Xamarin.Forms.IImage;
    using EvraTo.Mobile.Seafarer.ViewModels.Base;
    using EvraTo.Mobile.Seafarer.Dialogs.Models;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeafarerTravelDetailsPage : BaseViewMasterDetail
    {
        #region Constructors
        /// <summary>
        /// Being public and parameterless, it lets the page be created without any arguments.
        /// </summary>
        public SeafarerTravelDetailsPage()
        {
            // Loads the XAML-defined layout; elements named in that markup stay null until this
            // call runs.
            this.InitializeComponent();
        }
        #endregion
    }
}
