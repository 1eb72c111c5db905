/*
 * Chooses a drawer menu row template from DrawerMenuItem.IsSvg. Items must be DrawerMenuItem
 * instances, since the direct cast throws for any other type.
 */
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.DataTemplate_Selector
{
    class DrawerMenuTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }

        public DataTemplate SvgTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var template = (DrawerMenuItem)item;

            return template.IsSvg ? SvgTemplate : ImageTemplate;
        }
    }
}
