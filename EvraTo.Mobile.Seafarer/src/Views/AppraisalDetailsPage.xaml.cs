/*
 * Code-behind for a page that builds its XAML view and, when an expander is tapped, passes that
 * expander's CommandParameter as text to the view model's question-visibility command.
 */
using System;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppraisalDetailsPage : BaseViewMasterDetail
    {
		public AppraisalDetailsPage()
		{
			InitializeComponent();
		}

        private void Expander_Tapped(object sender, EventArgs e)
        {
            // Nothing runs when the binding context or its command is null, because of the
            // null-conditional calls below.
            var expander = sender as Expander;
            ((AppraisalDetailsPageViewModel)this.BindingContext)?.SetQuestionVisibilityCommand?.Execute(expander.CommandParameter.ToString());
        }
    }
}
