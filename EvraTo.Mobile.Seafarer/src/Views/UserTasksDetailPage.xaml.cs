/*
 * Code-behind for a page built from compiled XAML; it adds no logic of its own beyond its base
 * class.
 */
using Plugin.Connectivity;
using Prism;
using Prism.Ioc;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserTasksDetailPage : BaseViewMasterDetail
    {
        public UserTasksDetailPage()
        {
            // Creates the controls declared in XAML, so named elements are null until this call
            // returns.
            InitializeComponent();
        }
    }
}
