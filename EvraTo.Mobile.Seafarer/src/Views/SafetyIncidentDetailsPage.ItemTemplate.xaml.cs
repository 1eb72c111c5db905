/*
 * Builds the data template for incident rows: an icon beside a name and a description, wrapped in
 * two frames. Styles and colors come from a lookup that checks page resources before application
 * resources.
 */
using Telerik.XamarinForms.Primitives;
using EvraTo.Mobile.Seafarer.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.DataControls;
using SkiaSharp;
using EvraTo.Mobile.Seafarer.ViewModels;

namespace EvraTo.Mobile.Seafarer.Views
{
	public partial class SafetyIncidentDetailsPage : BaseViewMasterDetail
	{
		private DataTemplate CreateIncidentItemTemplate()
		{
			// The factory runs each time the template is instantiated, so every row gets its own
			// views. Bindings read IconUri, Name and Description from that row's item.
			return new DataTemplate(() =>
			{
				var icon = new Image
				{
					Aspect = Aspect.AspectFit,
					HeightRequest = 20d,
					WidthRequest = 50d,
					Margin = new Thickness(10d, 5d, 5d, 5d)
				};
				icon.SetBinding(Image.SourceProperty, "IconUri");

				// FindResource returns null for a missing key. The Style cast then gives null, but
				// the Color cast throws, because Color is a struct.
				var nameLabel = new Label
				{
					Style = (Style)FindResource("InterSemiBoldBaseFontLabel"),
					TextColor = (Color)FindResource("MarineBlack")
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var descriptionLabel = new Label
				{
					TextColor = (Color)FindResource("MarineBlack")
				};
				descriptionLabel.SetBinding(Label.TextProperty, "Description");

				var textStack = new StackLayout
				{
					Margin = new Thickness(0d, 5d, 5d, 5d),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				textStack.Children.Add(nameLabel);
				textStack.Children.Add(descriptionLabel);

				var rowStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};
				rowStack.Children.Add(icon);
				rowStack.Children.Add(textStack);

				var innerFrame = new Frame
				{
					Margin = new Thickness(1d),
					AutomationId = "RoundedCornerFrameView",
					BackgroundColor = Color.White,
					HasShadow = false,
					BorderColor = Color.LightGray,
					Style = (Style)FindResource("FrameStyle"),
					Content = rowStack
				};

				// The 1-unit margin on the white inner frame lets this light-gray outer frame show
				// as a thin band around each card.
				var outerFrame = new Frame
				{
					Margin = new Thickness(5d, 0d, 5d, 0d),
					AutomationId = "RoundedCornerFrameView",
					HasShadow = false,
					BorderColor = Color.LightGray,
					BackgroundColor = Color.LightGray,
					Style = (Style)FindResource("FrameStyle"),
					Content = innerFrame
				};

				return outerFrame;
			});
		}

		/// <summary>
		/// Page resources win over an application resource with the same key. Null comes back when
		/// neither dictionary has the key.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}

			return null;
		}
	}
}
