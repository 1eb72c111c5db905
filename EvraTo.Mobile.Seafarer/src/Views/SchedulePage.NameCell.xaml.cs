/*
 * Builds the schedule page's list-cell template: a 50-unit row holding one bold label bound to
 * each item's Name, coloured from a resource looked up by key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Data;
using Microsoft.AppCenter.Analytics;

using Telerik.XamarinForms.Input;
using System.Net.Http;
using Newtonsoft.Json;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Attachment;
using EvraTo.Mobile.Messages;
using Xamarin.CommunityToolkit.Behaviors;

namespace EvraTo.Mobile.Seafarer.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SchedulePage : BaseViewMasterDetail {

		private DataTemplate CreateNameCellTemplate() {
			// The factory runs for each cell the list creates, so every row gets its own label and
			// layout.
			return new DataTemplate(() => {
				var nameLabel = new Label {
					Margin = new Thickness(15, 29, 0, 0),
					FontAttributes = FontAttributes.Bold,
					FontSize = 13,
					TextColor = (Color)FindStaticResource("MarineBlack"),
					VerticalOptions = LayoutOptions.Center
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var layout = new StackLayout {
					Margin = new Thickness(0),
					Padding = new Thickness(5, 0, 0, 0)
				};
				layout.Children.Add(nameLabel);

				return new ViewCell {
					Height = 50,
					View = layout
				};
			});
		}

		/// <summary>
		/// The page's own resources win. Otherwise the application dictionary's indexer is used,
		/// which throws if the key is missing there too.
		/// </summary>
		private object FindStaticResource(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
