/*
 * Renders SelectableLabel through an Editor's native EditText, styled to read like a label: no
 * background, no padding, no soft keyboard on focus, and selectable text. Two action mode
 * callbacks shape the context menus: the insertion menu is never shown, and the selection menu is
 * cut down to a single Copy item.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SelectableLabel), typeof(SelectableLabelRenderer))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class SelectableLabelRenderer : EditorRenderer
    {
        public SelectableLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }
            Control.Background = null;
            Control.SetPadding(0, 0, 0, 0);
            // Keeps the keyboard closed when the field gains focus, e.g. on a tap to select text.
            Control.ShowSoftInputOnFocus = false;
            Control.SetTextIsSelectable(true);

            Control.CustomSelectionActionModeCallback = new CustomSelectionActionModeCallback();
            Control.CustomInsertionActionModeCallback = new CustomInsertionActionModeCallback();
        }

        private class CustomInsertionActionModeCallback : Java.Lang.Object, ActionMode.ICallback
        {
            /// <summary>
            /// Returning false cancels the insertion action mode, so menus such as Paste never
            /// appear.
            /// </summary>
            public bool OnCreateActionMode(ActionMode mode, IMenu menu) => false;

            public bool OnActionItemClicked(ActionMode m, IMenuItem i) => false;

            public bool OnPrepareActionMode(ActionMode mode, IMenu menu) => true;

            public void OnDestroyActionMode(ActionMode mode)
            {
            }
        }

        private class CustomSelectionActionModeCallback : Java.Lang.Object, ActionMode.ICallback
        {
            private const int CopyId = global::Android.Resource.Id.Copy;


            /// <summary>
            /// Returning false leaves the click to the default handling, so Copy still copies.
            /// </summary>
            public bool OnActionItemClicked(ActionMode m, IMenuItem i) => false;

            public bool OnCreateActionMode(ActionMode mode, IMenu menu) => true;

            public void OnDestroyActionMode(ActionMode mode)
            {
            }

            public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
            {
                try
                {
                    // The Copy title is read before clearing so the re-added item keeps the
                    // system's label; if the menu has no Copy item, this read throws before Clear
                    // and the menu is left unchanged.
                    var title = menu.FindItem(CopyId).TitleFormatted;
                    menu.Clear();
                    var menuItem = menu.Add(0, CopyId, 0, title);
                }
                catch { }

                return true;
            }
        }
    }
}
