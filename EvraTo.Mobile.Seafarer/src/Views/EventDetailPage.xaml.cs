/*
 * Builds the event detail page and, in code rather than parsed XAML, the data template for its
 * session chips. The constructor puts a factory under "SessionChipTemplate" in the page resources.
 * Each time the template is instantiated, LoadDataTemplate builds a rounded Frame holding one
 * Label, with triggers keyed on IsSelected and a tap bound to the page's command. Resource and
 * screen-size values are resolved by ProvideValue, which gives each markup extension the chain of
 * elements from the target out to the page, so parentValues must be set before LoadDataTemplate
 * runs.
 */
using System.Reflection;
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventDetailPage : BaseViewMasterDetail
	{
		public EventDetailPage()
		{
			// The session chips use the template built by SessionChipTemplate below; it is put in the page's
			// resources before the XAML that refers to it is loaded.
			Resources = new ResourceDictionary
			{
				{ "SessionChipTemplate", new DataTemplate(() => new SessionList.SessionChipTemplate { parentValues = new object[] { this } }.LoadDataTemplate()) }
			};
			InitializeComponent();
		}

		private sealed partial class SessionList
		{
			internal sealed partial class SessionChipTemplate
			{
				/// <summary>
				/// The elements around the chip, outermost last, that resource lookups walk.
				/// </summary>
				internal object[] parentValues;

				/// <summary>
				/// Builds the Frame, then its trigger and tap handling, then the inner StackLayout
				/// and Label, and returns the Frame as the template root.
				/// </summary>
				internal object LoadDataTemplate()
				{
					Frame frame = new Frame();
					frame.Margin = new Thickness(0.0, 0.0, 10.0, 10.0);
					frame.Padding = new Thickness(10.0, 3.0);
					frame.BackgroundColor = Color.Transparent;
					// The frame is still detached here, so the lookup is given the frame itself
					// plus the page from parentValues.
					frame.BorderColor = (Color)ProvideValue(new StaticResourceExtension { Key = "PrimaryColor" }, Frame.BorderColorProperty, frame);
					frame.CornerRadius = 200f;
					FlexLayout.SetAlignSelf(frame, FlexAlignSelf.Start);
					frame.HasShadow = false;
					frame.HeightRequest = 25.0;
					frame.HorizontalOptions = LayoutOptions.Start;
					frame.VerticalOptions = LayoutOptions.CenterAndExpand;

					DataTrigger dataTrigger = new DataTrigger(typeof(Frame));
					dataTrigger.Binding = new Binding("IsSelected");
					dataTrigger.Value = "true";
					Setter setter = new Setter();
					setter.Property = VisualElement.BackgroundColorProperty;
					// Targets are passed innermost first (setter, trigger, frame), mirroring where
					// the setter would sit in the XAML tree.
					setter.Value = ProvideValue(new StaticResourceExtension { Key = "PrimaryColor" }, typeof(Setter).GetRuntimeProperty("Value"), setter, dataTrigger, frame);
					dataTrigger.Setters.Add(setter);
					frame.Triggers.Add(dataTrigger);

					TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
					RelativeBindingSource source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage));
					// The command comes from the nearest ContentPage ancestor's BindingContext
					// rather than the chip's own item, since the item is the chip's binding
					// context.
					tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SessionSelectedCommand", source: source));
					// The "." path passes the bound item itself as the command parameter, so the
					// handler receives the tapped session.
					tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
					frame.GestureRecognizers.Add(tapGestureRecognizer);

					StackLayout stackLayout = new StackLayout();
					stackLayout.HorizontalOptions = LayoutOptions.Center;
					stackLayout.Orientation = StackOrientation.Horizontal;

					Label label = new Label();
					OnScreenSize onScreenSize = new OnScreenSize();
					onScreenSize.DefaultSize = "10";
					onScreenSize.Medium = "11";
					onScreenSize.Large = "12";
					onScreenSize.ExtraLarge = "13";
					label.FontSize = (double)ProvideValue(onScreenSize, Label.FontSizeProperty, label, stackLayout, frame);
					label.LineHeight = 1.18;
					label.Style = (Style)ProvideValue(new StaticResourceExtension { Key = "LabelMedium11Style" }, VisualElement.StyleProperty, label, stackLayout, frame);
					label.SetBinding(Label.TextProperty, new Binding("Data"));
					label.FontFamily = "InterMedium";
					label.TextColor = (Color)ProvideValue(new StaticResourceExtension { Key = "PrimaryColor" }, Label.TextColorProperty, label, stackLayout, frame);

					// When IsSelected matches, this trigger overrides the label's colour and font
					// set above, making the text white and semibold.
					DataTrigger dataTrigger2 = new DataTrigger(typeof(Label));
					dataTrigger2.Binding = new Binding("IsSelected");
					dataTrigger2.Value = "true";
					Setter setter2 = new Setter();
					setter2.Property = Label.TextColorProperty;
					setter2.Value = Color.White;
					dataTrigger2.Setters.Add(setter2);
					Setter setter3 = new Setter();
					setter3.Property = Label.FontFamilyProperty;
					setter3.Value = "InterSemiBold";
					dataTrigger2.Setters.Add(setter3);
					label.Triggers.Add(dataTrigger2);

					stackLayout.Children.Add(label);
					frame.Content = stackLayout;
					return frame;
				}

				private object ProvideValue(IMarkupExtension extension, object targetProperty, params object[] targets)
				{
					// Example: with targets (label, stackLayout, frame) and parentValues holding
					// the page, the array is [label, stackLayout, frame, page].
					object[] objectAndParents = new object[targets.Length + parentValues.Length];
					targets.CopyTo(objectAndParents, 0);
					parentValues.CopyTo(objectAndParents, targets.Length);
					XamlServiceProvider serviceProvider = new XamlServiceProvider();
					serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(objectAndParents, targetProperty, null));
					return extension.ProvideValue(serviceProvider);
				}
			}
		}
	}
}
