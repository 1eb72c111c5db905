/*
 * Code-behind for a XAML page that builds its layout and lets a tap on each of three frames move
 * focus to the matching picker.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalCharacteristicsAddEditPage : BaseViewMasterDetail
    {
        public PhysicalCharacteristicsAddEditPage()
        {
            // Creates the named pickers from the XAML, so it must run before any tap handler calls
            // Focus on them.
            InitializeComponent();
        }

        private void OnBloodGroupFrameTapped(object sender, EventArgs args)
        {
            BloodGroupPicker.Focus();
        }

        private void OnEyeColorFrameTapped(object sender, EventArgs args)
        {
            EyeColorPicker.Focus();
        }

        private void OnHairColorFrameTapped(object sender, EventArgs args)
        {
            HairColorPicker.Focus();
        }
    }
}
