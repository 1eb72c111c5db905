/*
 * Registers itself as the Android renderer for every ViewCell and builds cells exactly as the base
 * ViewCellRenderer does, so any per-cell change belongs in GetCellCore.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ViewCell), typeof(NonSelectableListViewRenderer))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    /// <summary>
    /// Non selectable list view renderer.
    /// </summary>
    public class NonSelectableListViewRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            return base.GetCellCore(item, convertView, parent, context);
        }
    }
}
