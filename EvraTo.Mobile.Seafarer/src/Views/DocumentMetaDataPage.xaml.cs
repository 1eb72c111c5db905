/*
 * Builds, in code, the item template for the attachments layout, rendering each attachment as a
 * grey rounded card with its file name and a tap area that deletes it. Every binding reads from
 * the item itself: FileName for the label and DeleteImage for the command, with the item as the
 * command parameter. Styles are looked up in the page's resources first, then in the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class DocumentMetaDataPage : BaseViewMasterDetail
    {
        public DocumentMetaDataPage()
        {
            InitializeComponent();
            // The template can only be set after InitializeComponent has created attachments; the
            // DataTemplate calls CreateDocumentItemView once per item, so each attachment gets its
            // own views.
            BindableLayout.SetItemTemplate(attachments, new DataTemplate(CreateDocumentItemView));
        }

        private View CreateDocumentItemView()
        {
            var fileNameLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Black,
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            fileNameLabel.SetBinding(Label.TextProperty, new Binding("FileName"));

            var deleteTap = new TapGestureRecognizer();
            // The command is taken from the bound item, not the page, and the "." binding passes
            // that whole item, so the command knows which attachment to delete.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeleteImage"));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var deleteIcon = new Label
            {
                AutomationId = "deleteIcon",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromRgb(217, 26, 29),
                Style = (Style)this.FindResource("backNavigationFontAwesome"),
                Text = "\uF00D"
            };

            var deleteIconLayout = new Grid
            {
                AutomationId = "DeleteIconLayout",
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 30
            };
            // The tap is placed on the 30 by 30 grid rather than the icon, so the whole square
            // responds.
            deleteIconLayout.GestureRecognizers.Add(deleteTap);
            deleteIconLayout.Children.Add(deleteIcon);

            var contentGrid = new Grid
            {
                Margin = new Thickness(1, 1, 1, 1)
            };
            // Both children share the grid's single cell; the delete area aligns to the end edge
            // and is drawn over the label because it is added later.
            contentGrid.Children.Add(fileNameLabel);
            contentGrid.Children.Add(deleteIconLayout);

            var contentStack = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0
            };
            contentStack.Children.Add(contentGrid);

            var card = new PancakeView
            {
                BackgroundColor = Color.FromRgb(239, 239, 239),
                Margin = new Thickness(2, 5, 2, 0),
                CornerRadius = new CornerRadius(3),
                Style = (Style)this.FindResource("ShadowContractFrameStyle"),
                Content = contentStack
            };

            var root = new StackLayout();
            root.Children.Add(card);
            return root;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page key hides an application key with the
            // same name.
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // Null means the key exists in neither dictionary, or there is no current application.
            return null;
        }
    }
}
