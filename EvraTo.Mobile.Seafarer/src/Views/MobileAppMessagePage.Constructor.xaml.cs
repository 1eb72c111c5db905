/*
 * Builds the page from its XAML, then gives the message list a footer template.
 */
using System;

using Prism.Commands;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MobileAppMessagePage : BaseViewMasterDetail
	{
		public MobileAppMessagePage ()
		{
			InitializeComponent ();
			// This must follow InitializeComponent, because MessagesList stays null until the XAML
			// has loaded.
			MessagesList.FooterTemplate = CreateEndOfListTemplate();
		}
	}
}
