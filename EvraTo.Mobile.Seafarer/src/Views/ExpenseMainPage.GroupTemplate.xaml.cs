/*
 * Builds in code the visual tree for one expense group card. The card has a header showing status,
 * description, vessel, total, submission date and action links, and a body that lists the group's
 * expenses while expanded. Almost every value is bound to the group item that becomes the binding
 * context. Delete, expand and archive commands instead bind through the nearest ContentPage
 * ancestor to the page's own BindingContext. Styles, colors, fonts and converters are found by
 * key, first in root's resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Shapes;

namespace EvraTo.Mobile.Seafarer.Views
{
	public partial class ExpenseMainPage : BaseViewMasterDetail
	{
		private sealed partial class ExpenseGroupTemplate
		{
			/// <summary>
			/// Each call builds a new StackLayout, so every list item gets its own element tree;
			/// the object return type fits the Func&lt;object&gt; constructor of DataTemplate.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var container = new StackLayout
				{
					Margin = new Thickness(0),
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				var card = new PancakeView
				{
					Margin = new Thickness(15, 5),
					Style = (Style)FindResource("ShadowFrameStyle")
				};

				// The card has two rows: the header row sizes to its content, while the body row
				// takes its height from the item's ExpenseHeaderHeight, so the view model decides
				// how much room the expanded list gets.
				var cardGrid = new Grid { Margin = new Thickness(0) };
				cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				var bodyRow = new RowDefinition();
				bodyRow.SetBinding(RowDefinition.HeightProperty, "ExpenseHeaderHeight");
				cardGrid.RowDefinitions.Add(bodyRow);

				// Header
				var headerGrid = new Grid
				{
					Padding = new Thickness(5, 10, 10, 10),
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) }
					},
					RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
					}
				};
				// This tap command is resolved on the group item itself, not on the page, and "."
				// passes the whole item as the parameter.
				var headerTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				headerTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateAddExpenseCommand");
				headerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				headerGrid.GestureRecognizers.Add(headerTap);

				// Status badge
				var statusLayout = new StackLayout
				{
					VerticalOptions = LayoutOptions.Start,
					Margin = new Thickness(10, 6, 0, 0)
				};
				// Spanning all three rows keeps the badge pinned to the top of column 0 however
				// the star rows divide the header height.
				Grid.SetRowSpan(statusLayout, 3);
				var statusGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start
				};
				var statusDot = new Ellipse
				{
					HeightRequest = 25,
					StrokeThickness = 0,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 25
				};
				// The converter turns StatusCode into the fill brush, so the dot's color follows
				// the status.
				statusDot.SetBinding(Shape.FillProperty, new Binding("StatusCode", converter: (IValueConverter)FindResource("expenseStatusToColorConverter")));
				statusGrid.Children.Add(statusDot);
				// Dot and label sit in the single cell of statusGrid, so the white status text is
				// centered on top of the 25-unit dot.
				var statusLabel = new Label
				{
					Style = (Style)FindResource("InterSemiBoldBaseFontLabel"),
					FontSize = 14,
					HorizontalOptions = LayoutOptions.Center,
					TextColor = Color.White,
					VerticalOptions = LayoutOptions.Center
				};
				statusLabel.SetBinding(Label.TextProperty, "StatusCode");
				statusGrid.Children.Add(statusLabel);
				statusLayout.Children.Add(statusGrid);
				headerGrid.Children.Add(statusLayout);

				// Description
				var descriptionLayout = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(0),
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// The column stars are 10, 60 and 30 of 100, so 300 units of header width split
				// into 30, 180 and 90; the description takes the wide middle column.
				Grid.SetColumn(descriptionLayout, 1);
				var descriptionLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					LineBreakMode = LineBreakMode.TailTruncation,
					Opacity = 1,
					Style = (Style)FindResource("labelHeaderDarkGreenSize18"),
					TextColor = (Color)FindResource("MarineBlack"),
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(0, 0, 7, 0),
					MaxLines = 1
				};
				// MaxLines 1 with tail truncation keeps a long DiscriptionCount value on one row,
				// cut off with an ellipsis.
				descriptionLabel.SetBinding(Label.TextProperty, "DiscriptionCount");
				descriptionLayout.Children.Add(descriptionLabel);
				headerGrid.Children.Add(descriptionLayout);

				// Expand / collapse
				var expandLayout = new StackLayout
				{
					WidthRequest = 35,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.Fill
				};
				Grid.SetColumn(expandLayout, 2);
				var expandTap = new TapGestureRecognizer();
				// The expand command lives on the page's BindingContext; passing the item lets the
				// command know which group to toggle.
				expandTap.SetBinding(TapGestureRecognizer.CommandProperty, PageCommandBinding("BindingContext.ExpandActiveExpenseCommand"));
				expandTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				expandLayout.GestureRecognizers.Add(expandTap);
				var expandLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Opacity = 1,
					FontFamily = (string)FindResource("FontAwesomeSolidFontFamily"),
					Style = (Style)FindResource("labelHeaderDarkGreenSize14"),
					Text = "\uF078",
					TextColor = (Color)FindResource("MarineBlack"),
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				// While IsExpanded matches the trigger value, the setter swaps the glyph; once it
				// stops matching, the setter is undone and the glyph set in the initializer
				// returns.
				var expandedTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("IsExpanded"),
					Value = "true"
				};
				expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF077" });
				expandLabel.Triggers.Add(expandedTrigger);
				expandLayout.Children.Add(expandLabel);
				headerGrid.Children.Add(expandLayout);

				// Vessel
				var vesselLabel = new Label
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Opacity = 1,
					Style = (Style)FindResource("labelHeaderDarkGreenSize16"),
					VerticalOptions = LayoutOptions.CenterAndExpand,
					TextColor = (Color)FindResource("MarineBlack")
				};
				vesselLabel.SetBinding(Label.TextProperty, "VesselName");
				Grid.SetRow(vesselLabel, 1);
				Grid.SetColumn(vesselLabel, 1);
				headerGrid.Children.Add(vesselLabel);

				// Total and submission date
				var summaryLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Starting at column 1 and spanning 2, the bottom row lays the total out at the
				// left and the date out at the right across the two wider columns.
				Grid.SetColumnSpan(summaryLayout, 2);
				Grid.SetRow(summaryLayout, 2);
				Grid.SetColumn(summaryLayout, 1);
				var totalLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					Opacity = 1,
					Style = (Style)FindResource("labelHeaderDarkGreenSize14"),
					TextColor = (Color)FindResource("MarineBlack"),
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				// A TotalAmountText of "120.00" is shown as "Total 120.00".
				totalLabel.SetBinding(Label.TextProperty, new Binding("TotalAmountText", stringFormat: "Total {0}"));
				summaryLayout.Children.Add(totalLabel);
				var submittedLabel = new Label
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Opacity = 1,
					Style = (Style)FindResource("labelHeaderDarkGreenSize16"),
					VerticalOptions = LayoutOptions.Center
				};
				// The format shows a two-digit day, an abbreviated month name and a four-digit
				// year.
				submittedLabel.SetBinding(Label.TextProperty, new Binding("SubmittedOn", stringFormat: "{0:dd MMM yyyy}"));
				summaryLayout.Children.Add(submittedLabel);
				headerGrid.Children.Add(summaryLayout);

				// Actions
				var actionsLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 0,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.Start
				};
				// The row comes from the item's EditAndDeleteRow, so the action strip can move
				// between header rows while staying in column 2.
				actionsLayout.SetBinding(Grid.RowProperty, "EditAndDeleteRow");
				Grid.SetColumn(actionsLayout, 2);

				var editLabel = new Label
				{
					Padding = new Thickness(0, 0, 30, 0),
					FontSize = 16,
					HorizontalOptions = LayoutOptions.End,
					Style = (Style)FindResource("solidFontAwesomeStyle"),
					Text = "\uF044",
					TextColor = Color.FromRgb(0, 168, 243),
					VerticalOptions = LayoutOptions.Start
				};
				// The edit and delete icons share the IsEnable flag, so they appear or hide
				// together.
				editLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEnable");
				actionsLayout.Children.Add(editLabel);

				var deleteLabel = new Label
				{
					Padding = new Thickness(0, 0, 4, 0),
					FontSize = 16,
					HorizontalOptions = LayoutOptions.Start,
					Style = (Style)FindResource("solidFontAwesomeStyle"),
					Text = "\uF2ED",
					TextColor = Color.FromRgb(0, 168, 243),
					VerticalOptions = LayoutOptions.Start
				};
				deleteLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEnable");
				var deleteTap = new TapGestureRecognizer();
				// Delete goes to the page's command with the whole group item as its parameter.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, PageCommandBinding("BindingContext.DeleteExpenseCommand"));
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				deleteLabel.GestureRecognizers.Add(deleteTap);
				actionsLayout.Children.Add(deleteLabel);

				var archiveLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 0,
					Padding = new Thickness(0),
					Margin = new Thickness(0)
				};
				// The archive link shows only when IsArchiveAllowed is true. Unlike the other
				// commands, it passes Entity.Id rather than the item.
				archiveLayout.SetBinding(VisualElement.IsVisibleProperty, "IsArchiveAllowed");
				var archiveTap = new TapGestureRecognizer();
				archiveTap.SetBinding(TapGestureRecognizer.CommandProperty, PageCommandBinding("BindingContext.MarkHistoricExpenseCommand"));
				archiveTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Entity.Id");
				archiveLayout.GestureRecognizers.Add(archiveTap);
				var archiveLabel = new Label
				{
					Padding = new Thickness(0),
					Margin = new Thickness(0),
					Style = (Style)FindResource("labelHeaderDarkGreenSize14"),
					TextColor = (Color)FindResource("tealBlue"),
					Text = "Mark as seen >",
					TextDecorations = TextDecorations.Underline
				};
				archiveLayout.Children.Add(archiveLabel);
				actionsLayout.Children.Add(archiveLayout);
				headerGrid.Children.Add(actionsLayout);

				var trailingLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.End,
					Orientation = StackOrientation.Horizontal
				};
				Grid.SetRow(trailingLayout, 2);
				Grid.SetColumn(trailingLayout, 2);
				headerGrid.Children.Add(trailingLayout);

				cardGrid.Children.Add(headerGrid);

				// Expanded body
				var bodyLayout = new StackLayout();
				// The body, divider and list all bind IsExpanded, so a collapsed group shows only
				// its header.
				bodyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");
				Grid.SetRow(bodyLayout, 1);

				var errorLabel = new Label
				{
					Padding = new Thickness(5, 10, 10, 10),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					IsVisible = false,
					Opacity = 1,
					Style = (Style)FindResource("labelHeaderDarkGreenSize14"),
					TextColor = (Color)FindResource("MarineBlack"),
					VerticalOptions = LayoutOptions.Center
				};
				// An ErrorCount of 3 reads "3 expense claim(s) requires attention"; a null count
				// or a failed binding falls back to "0".
				errorLabel.SetBinding(Label.TextProperty, new Binding("ErrorCount", stringFormat: "{0} expense claim(s) requires attention")
				{
					FallbackValue = "0",
					TargetNullValue = "0"
				});
				bodyLayout.Children.Add(errorLabel);

				var divider = new BoxView
				{
					Style = (Style)FindResource("DividerBoxviewDarkStyle")
				};
				divider.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");
				Grid.SetRow(divider, 1);
				bodyLayout.Children.Add(divider);

				Thickness listMargin;
				// Per-platform list margins: Android gets 5 units of space above the list, iOS is
				// pulled up 10 units, and other platforms use a zero Thickness.
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						listMargin = new Thickness(0, 5, 0, 10);
						break;
					case Device.iOS:
						listMargin = new Thickness(0, -10, 0, 10);
						break;
					default:
						listMargin = default(Thickness);
						break;
				}
				// Rows are a fixed 80 units, with no selection, separators or scroll bar.
				var expensesList = new ListView
				{
					Margin = listMargin,
					RowHeight = 80,
					SelectionMode = ListViewSelectionMode.None,
					SeparatorVisibility = SeparatorVisibility.None,
					VerticalScrollBarVisibility = ScrollBarVisibility.Never
				};
				expensesList.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");
				// ItemsSource follows the item's Expenses collection.
				expensesList.SetBinding(ListView.ItemsSourceProperty, "Expenses");
				// The per-expense row template comes from root rather than being built here.
				expensesList.ItemTemplate = root.CreateExpenseItemTemplate();
				bodyLayout.Children.Add(expensesList);

				cardGrid.Children.Add(bodyLayout);

				card.Content = cardGrid;
				container.Children.Add(card);
				return container;
			}

			/// <summary>
			/// Binds against the nearest ContentPage ancestor of the element, so a path such as
			/// "BindingContext.DeleteExpenseCommand" reaches the page's view model instead of the
			/// group item.
			/// </summary>
			private static Binding PageCommandBinding(string path)
			{
				return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)));
			}

			/// <summary>
			/// Checks root's resources first, so a page-level key overrides an application one of
			/// the same name. A key found in neither dictionary fails at the application indexer,
			/// and a value of the wrong type fails at the caller's cast.
			/// </summary>
			private object FindResource(string key)
			{
				if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var value))
					return value;
				return Application.Current.Resources[key];
			}
		}
	}
}
