/*
 * Code-behind for a safety-concern report page. The constructor attaches item templates to four
 * bindable layouts, and the handlers turn taps and checkbox changes into writes on the
 * ReportSafetyConcernPageViewModel taken from BindingContext. The frame-tap handlers move focus to
 * a picker, so a tap anywhere on the frame opens it. The Vessel and Site handlers each clear the
 * other choice's value, set flags, and relabel the operation dropdown. The two work-stopped
 * handlers map a pair of checkboxes onto a nullable bool.
 */
using System;
using Telerik.XamarinForms.DataControls;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Forms.Internals;
using EvraTo.Mobile.Seafarer.CustomControls;
using IO = System.IO;
using EvraTo.Mobile.Seafarer.Services;
using System.Collections.Concurrent;
using FFImageLoading.Svg.Forms;

using EvraTo.Mobile.Seafarer.Data;
using Xamarin.Essentials;

using Path = System.IO.Path;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.ImageEditor;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportSafetyConcernPage : BaseViewMasterDetail
    {
        public ReportSafetyConcernPage()
        {
            InitializeComponent();
            // The factory delegate builds a fresh ObservationTypeTemplate for each item and passes
            // this page to it through parentValues.
            BindableLayout.SetItemTemplate(observationTypes, new DataTemplate(() => new ObservationTypeTemplate { parentValues = new object[] { this } }.LoadDataTemplate()));
            BindableLayout.SetItemTemplate(safetyRules, CreateRuleItemTemplate());
            BindableLayout.SetItemTemplate(selectedRules, CreateIconTemplate());
            BindableLayout.SetItemTemplate(attachments, CreateAttachmentTemplate());
        }
        

        /// <summary>
        /// Writes the edited image as JPEG at quality 0.9 to image.jpg under local application
        /// data, then passes that path to SaveImageCommand. File.Create truncates any earlier file.
        /// The file is written even when BindingContext or the command is null, because of the
        /// null-conditional calls.
        /// </summary>
        private async void CommandToolbarItem_Tapped(object sender, EventArgs e)
        {
            string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string filePath = Path.Combine(folderpath, "image.jpg");
            using (var stream = IO.File.Create(filePath))
            {
                // The stream is disposed when the using block ends, so the file is flushed and
                // closed before the command reads the path.
                await imageEditor.SaveAsync(stream, ImageFormat.Jpeg, 0.9);

            }
            ((ReportSafetyConcernPageViewModel)BindingContext)?.SaveImageCommand?.Execute(filePath);
        }
        private void OnLocationsPickerFrameTapped(object sender, EventArgs args)
        {
            // Giving the picker focus opens it, so the surrounding frame acts as a larger tap
            // target.
            this.locationsPicker.Focus();
        }
        private void OnPotentialConsequencePickerFrameTapped(object sender, EventArgs args)
        {
            this.potentialConsequencePicker.Focus();
        }
        private void OnSiteLocationsPickerFrameTapped(object sender, EventArgs args)
        {
            this.SitelocationsPicker.Focus();
        }
        private void OnIncidentTypePickerFrameTapped(object sender, EventArgs args)
        {

        }
        private void OnObservePickerFrameTapped(object sender, EventArgs args)
        {
            this.ObservePicker.Focus();
        }
        private void OnOperationPickerFrameTapped(object sender, EventArgs args)
        {
            this.OperationPicker.Focus();
        }
        private void OnTimePickerFrameTapped(object sender, EventArgs args)
        {
            this.timePicker.Focus();
        }
        /// <summary>
        /// The DataItem is cast directly to Locations, so a suggestion of any other type throws
        /// here.
        /// </summary>
        private void sitePicker_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            ((ReportSafetyConcernPageViewModel)BindingContext).SiteLocationSelecteItem
                = (Locations)e.DataItem;
        }

        /// <summary>
        /// Checking Vessel clears SiteText and sets IsVesselSelected and ShowV_Rules. Unchecking
        /// resets only IsVesselSelected and leaves ShowV_Rules and the dropdown state as they were.
        /// </summary>
        private void Vessel_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            bool value = this.Vessel.IsChecked;
            // Any exception, such as one from a null BindingContext, is caught and ignored, so the
            // checkbox change leaves the view model untouched.
            try
            {
                if (value)
                {
                        ((ReportSafetyConcernPageViewModel)BindingContext).SiteText = null;
                        ((ReportSafetyConcernPageViewModel)BindingContext).IsVesselSelected = true;
                        ((ReportSafetyConcernPageViewModel)BindingContext).ShowV_Rules = true;
                    // The operation dropdown is shown with the "Ship Operation" label only when
                    // the lookup visibility settings enable it.
                    if (((ReportSafetyConcernPageViewModel)BindingContext).SafetyObservationLookupVisibility.ShowOperation)
                        {
                            ((ReportSafetyConcernPageViewModel)BindingContext).OperationDropdownLabel = "Ship Operation";
                            ((ReportSafetyConcernPageViewModel)BindingContext).IsOperationDropdownVisible = true;
                        }

                }
                else
                {
                    ((ReportSafetyConcernPageViewModel)BindingContext).IsVesselSelected = false;
                }


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirrors Vessel_CheckedChanged for the site option. It clears LocationsSelectedItem,
        /// where the vessel handler clears SiteText.
        /// </summary>
        private void Site_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            bool value = this.Site.IsChecked;
            try
            {
                if (value)
                {
                        ((ReportSafetyConcernPageViewModel)BindingContext).LocationsSelectedItem = null;
                        ((ReportSafetyConcernPageViewModel)BindingContext).IsSiteSelected = true;
                        ((ReportSafetyConcernPageViewModel)BindingContext).ShowV_Rules = true;
                    // Same gate as the vessel handler, but the label is "Office Operation".
                    if (((ReportSafetyConcernPageViewModel)BindingContext).SafetyObservationLookupVisibility.ShowOperation)
                        {
                            ((ReportSafetyConcernPageViewModel)BindingContext).OperationDropdownLabel = "Office Operation";
                            ((ReportSafetyConcernPageViewModel)BindingContext).IsOperationDropdownVisible = true;
                        }

                }
                else
                {
                    ((ReportSafetyConcernPageViewModel)BindingContext).IsSiteSelected = false;
                }


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checking Yes stores true. Unchecking it stores null, meaning no answer has been given.
        /// </summary>
        private void WorkStoppedYes_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            bool value = this.WorkStoppedYes.IsChecked;
            if (value)
            {
                ((ReportSafetyConcernPageViewModel)BindingContext).IsWorkStopped = true;
            }
            else
            {
                ((ReportSafetyConcernPageViewModel)BindingContext).IsWorkStopped = null;
            }
        }

        /// <summary>
        /// Counterpart of the Yes handler. Checking No stores false, so IsWorkStopped holds true,
        /// false or null.
        /// </summary>
        private void WorkStoppedNo_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            bool value = this.WorkStoppedNo.IsChecked;
            if (value)
            {
                ((ReportSafetyConcernPageViewModel)BindingContext).IsWorkStopped = false;
            }
            else
            {
                ((ReportSafetyConcernPageViewModel)BindingContext).IsWorkStopped = null;
            }
        }

        private void OnUnsafeConditionPickerFrameTapped(object sender, EventArgs e)
        {
            this.UnsafeConditionPicker.Focus();
        }
    }
}
