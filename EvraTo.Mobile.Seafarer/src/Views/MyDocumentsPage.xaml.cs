/*
 * Code-behind for a documents page whose two tap handlers pass focus to a control: each casts the
 * tapped Frame, reads its Grid content and focuses that Grid's first child.
 */
using System.Linq;
using System.Windows;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.PdfViewer;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDocumentsPage : BaseViewMasterDetail
    {
        public MyDocumentsPage()
        {
            // Builds the view tree declared in the page's XAML, so it has to run before the page
            // is shown.
            InitializeComponent();
        }

        private void OnFilterByPickerFrameTapped(object sender, System.EventArgs args)
        {
            var pickerFrame = sender as Frame;
            var pickerContainerGrid = pickerFrame.Content as Grid;
            // The control to focus is taken by position, so it must stay the Grid's first child.
            var picker = pickerContainerGrid.Children.ElementAt(0);
            if (picker != null)
            {
                picker.Focus();
            }
        }

        /// <summary>
        /// Repeats the filter handler's steps for the order-by frame.
        /// </summary>
        private void OnOrderbyPickerFrameTapped(object sender, System.EventArgs args)
        {
            var pickerFrame = sender as Frame;
            var pickerContainerGrid = pickerFrame.Content as Grid;
            var picker = pickerContainerGrid.Children.ElementAt(0);
            if (picker != null)
            {
                picker.Focus();
            }
        }
    }
}
