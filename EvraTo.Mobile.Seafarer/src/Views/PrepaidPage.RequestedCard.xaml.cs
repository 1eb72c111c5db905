/*
 * Builds, in code, the list cell for a requested prepaid card. Each cell stacks the card image, a
 * two-column grid of captions and bound values, and Cancel and Update buttons inside a styled
 * PancakeView. Styles, colours and the converter come from GetResource, which looks on the page
 * first and then on the application. Values bind to the row's own item, while both button commands
 * bind to the BindingContext of MyCard and receive that item as their parameter.
 */
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Prism.Ioc;
using Prism.Events;
using EvraTo.Mobile.Seafarer.ViewModels;
using Prism.Services;
using Rg.Plugins.Popup.Services;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PrepaidPage : BaseViewMasterDetail
    {
		/// <summary>
		/// Page resources win over application resources with the same key. If neither dictionary
		/// has the key, the result is null, so the (Color) casts below throw on a missing colour
		/// key.
		/// </summary>
		private object GetResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;
			Application.Current.Resources.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// A null visibilityPath leaves the label always visible. Otherwise IsVisible follows the
		/// nulltoboolconverter result for that property.
		/// </summary>
		private Label CreateCaptionLabel(string text, string visibilityPath)
		{
			var label = new Label { Text = text };
			if (visibilityPath != null)
				label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: (IValueConverter)GetResource("nulltoboolconverter")));
			label.Style = (Style)GetResource("InterMediumBaseFontLabel");
			label.TextColor = (Color)GetResource("MarineBlack");
			return label;
		}

		/// <summary>
		/// Every value label is bold. colorKey is read once, when the cell is built, so a later
		/// change to that resource does not reach existing cells.
		/// </summary>
		private Label CreateValueLabel(Binding textBinding, string visibilityPath, string colorKey)
		{
			var label = new Label();
			label.SetBinding(Label.TextProperty, textBinding);
			if (visibilityPath != null)
				label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: (IValueConverter)GetResource("nulltoboolconverter")));
			label.FontAttributes = FontAttributes.Bold;
			label.Style = (Style)GetResource("InterMediumBaseFontLabel");
			label.TextColor = (Color)GetResource(colorKey);
			return label;
		}

		/// <summary>
		/// Each call builds a new tree of views, so no view is shared between rows. The cell is
		/// returned typed as object.
		/// </summary>
		private object LoadPrepaidCardTemplate()
		{
			var cardImage = new Image
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 200d,
				Margin = new Thickness(15d, 10d, 0d, 0d)
			};
			// When CardImage is null, TargetNullValue supplies "N/A" as the source, while the next
			// binding controls whether the image is shown at all.
			cardImage.SetBinding(Image.SourceProperty, new Binding("CardImage") { TargetNullValue = "N/A" });
			cardImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("CardImage", converter: (IValueConverter)GetResource("nulltoboolconverter")));

			// Captions and values sit in two separate stacks and line up only by position. Adding,
			// removing or reordering a row, or changing its visibility path, must be done in both
			// stacks or the labels drift apart.
			var captions = new StackLayout { Margin = new Thickness(15d, 10d, 0d, 10d) };
			Grid.SetColumn(captions, 0);
			captions.Children.Add(CreateCaptionLabel("Customer Id", "CompanionCustomerId"));
			captions.Children.Add(CreateCaptionLabel("Name", null));
			captions.Children.Add(CreateCaptionLabel("Email", "Email"));
			captions.Children.Add(CreateCaptionLabel("Bank Name", null));
			captions.Children.Add(CreateCaptionLabel("Mobile", "MobilePhone"));
			captions.Children.Add(CreateCaptionLabel("Requested Date", "StatusName"));
			captions.Children.Add(CreateCaptionLabel("Status", "StatusName"));

			var values = new StackLayout { Margin = new Thickness(0d, 10d, 0d, 10d) };
			Grid.SetColumn(values, 1);
			values.Children.Add(CreateValueLabel(new Binding("CompanionCustomerId"), "CompanionCustomerId", "MarineBlack"));
			values.Children.Add(CreateValueLabel(new Binding("DisplayName"), null, "MarineBlack"));
			values.Children.Add(CreateValueLabel(new Binding("Email"), "Email", "MarineBlack"));
			values.Children.Add(CreateValueLabel(new Binding("BankName"), null, "MarineBlack"));
			values.Children.Add(CreateValueLabel(new Binding("MobilePhone"), "MobilePhone", "MarineBlack"));
			values.Children.Add(CreateValueLabel(new Binding("CreatedOn", stringFormat: "{0:dd MMMM yyyy}"), null, "MarineBlack"));
			values.Children.Add(CreateValueLabel(new Binding("StatusName"), "StatusName", "StatusAmber"));

			// Star widths of 40 and 60 split the row 2:3. A 300-unit row gives about 120 for
			// captions and 180 for values, before column spacing.
			var detailsGrid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = new GridLength(40d, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(60d, GridUnitType.Star) }
				}
			};
			detailsGrid.Children.Add(captions);
			detailsGrid.Children.Add(values);

			var cancelButton = new Button { Text = "Cancel" };
			// SetDynamicResource keeps tracking PrimaryColor if that resource is replaced. The
			// GetResource values elsewhere are fixed when the cell is built.
			cancelButton.SetDynamicResource(Button.TextColorProperty, "PrimaryColor");
			cancelButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
			cancelButton.BorderWidth = 3d;
			cancelButton.Style = (Style)GetResource("BaseButtonsStyle");
			// The row's BindingContext is the card item, so the command is reached through
			// MyCard's context instead. The "." binding on the next line passes the whole item as
			// the command parameter.
			cancelButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.CancelCampanionCardCommand", source: MyCard));
			cancelButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			cancelButton.HorizontalOptions = LayoutOptions.EndAndExpand;
			cancelButton.VerticalOptions = LayoutOptions.EndAndExpand;
			cancelButton.BackgroundColor = Color.White;
			cancelButton.Margin = new Thickness(0d, 0d, 10d, 10d);

			var updateButton = new Button { Text = "Update", TextColor = Color.White };
			updateButton.Style = (Style)GetResource("BaseButtonsStyle");
			updateButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.UpdateCampanionCardCommand", source: MyCard));
			updateButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			updateButton.HorizontalOptions = LayoutOptions.End;
			updateButton.VerticalOptions = LayoutOptions.EndAndExpand;
			updateButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
			updateButton.Margin = new Thickness(0d, 0d, 10d, 10d);

			var buttons = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			buttons.Children.Add(cancelButton);
			buttons.Children.Add(updateButton);

			var cardContent = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			cardContent.Children.Add(cardImage);
			cardContent.Children.Add(detailsGrid);
			cardContent.Children.Add(buttons);

			var card = new PancakeView
			{
				Style = (Style)GetResource("PrepaidCardFrame"),
				Content = cardContent
			};

			var container = new StackLayout();
			container.Children.Add(card);

			// The container StackLayout wraps the card before it becomes the ViewCell's root view.
			return new ViewCell { View = container };
		}

	}
}
