/*
 * Builds the tab header view for the expense page as a transparent 35-unit-high grid. Three
 * children overlap in one cell, all bound to the templated parent: a bottom underline, a teal
 * label and a MarineBlack label. The underline and teal label follow IsSelected directly, while
 * the MarineBlack label's visibility goes through a converter.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Each call builds a new grid. With no row or column definitions, every child added lands
        /// in the same cell, so they stack rather than sit side by side.
        /// </summary>
        private object LoadDataTemplate()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 35,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            #region BoxView
            // The underline is 3 units high and pinned to the grid's bottom edge, inset 5 units on
            // each side.
            var selectedLine = new BoxView
            {
                Margin = new Thickness(5, 0),
                BackgroundColor = (Color)FindTemplateResource("teal"),
                HeightRequest = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            // The underline shows only while the templated parent's IsSelected is true.
            selectedLine.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsSelected"));
            grid.Children.Add(selectedLine);
            #endregion

            #region Catergory
            var categorySelected = new Label
            {
                Margin = new Thickness(5),
                FontSize = 18,
                Style = (Style)FindTemplateResource("InterSemiBoldBaseFontLabel"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindTemplateResource("teal"),
                VerticalOptions = LayoutOptions.Center
            };
            // The teal label shares the underline's visibility rule, so they appear together.
            categorySelected.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsSelected"));
            categorySelected.SetBinding(Label.TextProperty, new TemplateBinding("Text"));
            grid.Children.Add(categorySelected);
            #endregion

            #region CategoryNotSelected
            var categoryNotSelected = new Label
            {
                Margin = new Thickness(5),
                FontSize = 18,
                Style = (Style)FindTemplateResource("InterSemiBoldBaseFontLabel"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindTemplateResource("MarineBlack"),
                VerticalOptions = LayoutOptions.Center
            };
            // Unlike the teal label, this visibility binding passes IsSelected through the
            // booleanInversionConverter resource.
            categoryNotSelected.SetBinding(VisualElement.IsVisibleProperty,
                new TemplateBinding("IsSelected", converter: (IValueConverter)FindTemplateResource("booleanInversionConverter")));
            categoryNotSelected.SetBinding(Label.TextProperty, new TemplateBinding("Text"));
            grid.Children.Add(categoryNotSelected);
            #endregion

            // The grid is returned as a plain object.
            return grid;
        }
    }
}
