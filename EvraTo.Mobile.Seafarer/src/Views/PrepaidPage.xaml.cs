using Prism.Unity.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Markup;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrepaidPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Page markup, bindings and resources come from PrepaidPage.xaml; the constructor only
        /// loads them.
        /// </summary>
        public PrepaidPage ()
        {
            // Must run first; it builds the XAML tree that the bindings and named elements rely
            // on.
            InitializeComponent();
            // The cards, their group headers and the requested companion cards are shown with the
            // templates built in code (PrepaidPage.GroupHeader, .CardTemplate and .RequestedCard).
            PrepaidCardList.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            PrepaidCardList.ItemTemplate = new DataTemplate(new PrepaidCardTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            RequestedCompanionCard.ItemTemplate = new DataTemplate(LoadPrepaidCardTemplate);
        }
    }
}
