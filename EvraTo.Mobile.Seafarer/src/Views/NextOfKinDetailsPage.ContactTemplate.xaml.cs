/*
 * Builds the row template for a list of next-of-kin contacts, where each row shows the contact
 * type's description above its value, followed by a thin grey divider. The factory is static, so
 * it uses no page state, and rows get their data only through bindings on each item's binding
 * context.
 */
using System.Collections.Generic;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services.Interfaces;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class NextOfKinDetailsPage : BaseView
    {
        List<NextOfKinContactType> dataList = new List<NextOfKinContactType>();

        public NextOfKinDetailsPage(INextOfKinService nextOfKinService, IThemeService themeService)
        {
            InitializeComponent();
        }

        private static DataTemplate CreateContactItemTemplate()
        {
            // The factory delegate runs for each cell that is created, so every row gets its own
            // control and separator instances.
            return new DataTemplate(() =>
            {
                var contactControl = new LabelValueCustomControl();
                // Binding paths are looked up by name on each item at runtime, so an item without
                // these properties leaves the text empty rather than throwing.
                contactControl.SetBinding(LabelValueCustomControl.HeadingTextProperty, new Binding("CommunicationTypeDescription"));
                contactControl.SetBinding(LabelValueCustomControl.ValueTextProperty, new Binding("ContactValue"));

                var separator = new BoxView
                {
                    AutomationId = "BoxViewsSeperator",
                    HeightRequest = 1d,
                    Color = Color.FromRgb(229, 229, 229)
                };

                var layout = new StackLayout();
                layout.Children.Add(contactControl);
                // Adding the separator after the control makes it appear below each row's text.
                layout.Children.Add(separator);

                // Cell-based lists such as ListView expect a Cell from their template, so the
                // layout is wrapped in a ViewCell.
                return new ViewCell { View = layout };
            });
        }
    }
}
