/*
 * Builds, in code, a card for one briefing item: a rounded PancakeView holding a bold title and
 * three caption/value rows bound to the item's properties. The title text comes only from two data
 * triggers on IsAddedInOffice. Every style and color lookup goes through FindResource, which
 * searches the elements in parentValues first, then application resources, and throws when neither
 * has the key.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;


namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class AcceptedNextAssignmentDetailPage : BaseViewMasterDetail
    {
		private sealed partial class BriefingTemplate
		{
			internal object LoadDataTemplate()
			{
				var card = new PancakeView();
				card.SetValue(PancakeView.CornerRadiusProperty, new CornerRadius(3));
				card.Style = (Style)FindResource("ShadowContractFrameStyle");

				var content = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(15, 10, 12, 10)
				};

				var titleLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					TextColor = (Color)FindResource("MarineBlack"),
					FontSize = 20
				};
				// No default Text is set, so the title stays empty when IsAddedInOffice matches
				// neither trigger value.
				titleLabel.Triggers.Add(CreateTitleTrigger("False", "OnBoard Briefing"));
				titleLabel.Triggers.Add(CreateTitleTrigger("True", "OnShore Briefing"));
				content.Children.Add(titleLabel);

				content.Children.Add(CreateField("Briefing By", "BreifingByName"));
				content.Children.Add(CreateField("Briefing Date", "CreatedOn"));
				content.Children.Add(CreateField("Note", "Notes"));

				card.Content = content;
				return card;
			}

			private static DataTrigger CreateTitleTrigger(string isAddedInOffice, string title)
			{
				var trigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("IsAddedInOffice"),
					Value = isAddedInOffice
				};
				trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = title });
				return trigger;
			}

			/// <summary>
			/// Stacks a fixed caption label above a label bound to valuePath; the top margin of 10
			/// spaces consecutive rows.
			/// </summary>
			private StackLayout CreateField(string caption, string valuePath)
			{
				var field = new StackLayout
				{
					Spacing = 0,
					Margin = new Thickness(0, 10, 0, 0)
				};

				var captionLabel = new Label
				{
					Style = (Style)FindResource("LabelSmallStyle"),
					Text = caption,
					TextColor = (Color)FindResource("DarkTintGrey"),
					FontFamily = "InterMedium"
				};
				field.Children.Add(captionLabel);

				var valueLabel = new Label
				{
					Style = (Style)FindResource("LabelValueStyle")
				};
				// A null value or an unresolved path both display "-", so a briefing with null
				// Notes shows "-" under Note.
				valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath)
				{
					FallbackValue = "-",
					TargetNullValue = "-"
				});
				valueLabel.TextColor = (Color)FindResource("MarineBlack");
				valueLabel.FontFamily = "InterMedium";
				field.Children.Add(valueLabel);

				return field;
			}

			/// <summary>
			/// The first element in parentValues whose Resources holds the key wins over
			/// application-level resources.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var element in parentValues.OfType<VisualElement>())
					{
						if (element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}

				if (Application.Current != null && Application.Current.Resources != null
					&& Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;

				// A key found nowhere fails here rather than returning null into the casts above.
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
