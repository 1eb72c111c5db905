using System;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.EventTracker.Class;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportSafetyConcernPage : BaseViewMasterDetail
    {
        #region bools

        public bool IsAllMediaUploaded { get; set; } = false;
        public bool IsImageCheckBoxChecked { get; set; } = false;
        public bool IsVideoCheckBoxChecked { get; set; } = false;
        private bool _isCameraPickerOpen = false;

        #endregion

        /// <summary>
        /// The view model comes from the BindingContext set in XAML; the public constructor
        /// replaces it after this body runs, so the resets here apply to the XAML instance.
        /// </summary>
        private ReportSafetyConcernPage ()
        {
            InitializeComponent();

            EventTracker.SendEvent(EventTracker.EventType, EventTracker.TypeName, "Report Safety Concern");

            Vm = BindingContext as ReportSafetyConcernPageViewModel;

            base.ViewModel = Vm;
            MsgLbl.Text = AppResource.NoContactsFound;
            CanDeleteDoc = false;
            Vm.OnlyLocalAndEmailSent = false;
            NewConcernTermPicker.SelectedIndex = 0;
            Vm.TermsAccepted = false;
        }

        /// <summary>
        /// Runs the private constructor first, so page setup and the resets happen before the
        /// injected view model becomes BindingContext and Vm.
        /// </summary>
        public ReportSafetyConcernPage(ReportSafetyConcernPageViewModel viewModel) : this()
        {
            BindingContext = Vm = viewModel;
        }

        private ReportSafetyConcernPageViewModel Vm { set; get; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Vm.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Vm.OnPageDisappearing();
        }

        /// <summary>
        /// On reconnect the handler unsubscribes itself; while offline each change shows the alert
        /// and increments count.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                // Unsubscribing from inside the handler through Task.Run means the removal happens
                // on another thread, after this call has begun.
                await Task.Run(() => Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged -= Connectivity_ConnectivityChanged);

                if (count != 0)
                {
                }
            }
            else
            {
                DisplayAlert(AppResource.SVSConnection, AppResource.ToSendAReport, AppResource.OK);
                count++;
            }
        }

        private async void OnButtonClicked(object sender, EventArgs e)
        {
            {
                await NavigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Trims every contact and report field on any unfocus, so whitespace-only input becomes
        /// empty before the submit command re-checks.
        /// </summary>
        public async void Handle_Unfocused(object sender, FocusEventArgs e)
        {
            PersonNameEntry.Text = PersonNameEntry.Text == null ? null : PersonNameEntry.Text.Trim();
            EmailEntry.Text = EmailEntry.Text == null ? null : EmailEntry.Text.Trim();
            PhoneEntry.Text = PhoneEntry.Text == null ? null : PhoneEntry.Text.Trim();
            AddressEntry.Text = AddressEntry.Text == null ? null : AddressEntry.Text.Trim();
            SummaryEntry.Text = SummaryEntry.Text == null ? null : SummaryEntry.Text.Trim();
            DetailsEntry.Text = DetailsEntry.Text == null ? null : DetailsEntry.Text.Trim();
            // The short delay lets the trimmed Text values reach the bound view model before
            // CanExecute is evaluated.
            await Task.Delay(100);
            // Re-evaluates whether submit is enabled against the trimmed values.
            Vm.SubmitCompoCmd.RaiseCanExecuteChanged();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (sender != null && sender is Button)
                {
                    // Waits briefly before acting on the tap, so any pending unfocus trimming and
                    // binding updates run first.
                    await Task.Delay(100);

                    // Only the button whose Id equals 208 deletes attachments; other buttons do
                    // nothing here.
                    if (sender is Button button && button.Id == 208) //for Cancel button
                    {
                        // Passes a snapshot of DocList so deletions can change the live collection
                        // without breaking the enumeration.
                        DeleteOfflineAttachmentsCancel(Vm.DocList.ToList(), Vm.DocList.Count);
                    }
                }
            }
            catch (Exception exe)
            {
                exe.TrackError();
            }
        }

        private async void FileImage_Tapped(object sender, EventArgs e)
        {
            // Parses the sender's Id into the index for ImageDisplayPage; if parsing fails, result
            // is 0.
            _ = int.TryParse((sender as Image).Id.ToString(), out int result);

            await Navigation.PushAsync(new ImageDisplayPage(result));
        }

        private async void OnPickerClicked(object sender, EventArgs e)
        {
            // Cancel or dismissing the sheet matches none of the options below, so nothing
            // happens.
            string choice = await DisplayActionSheet(AppResource.Attachments, AppResource.Cancel, null, AppResource.PickImage, AppResource.PickVideo, AppResource.TakePicture, AppResource.TakeVideo);

            if (choice == AppResource.PickImage)
            {
                await PickImage();
            }
            else if (choice == AppResource.PickVideo) //for select videos
            {
                await PickVideo();
            }
            else if (choice == AppResource.TakePicture)
            {
                await TakePhotoImage();
            }
            else if (choice == AppResource.TakeVideo)
            {
                await TakeVideo();

            }
        }

        /// <summary>
        /// Switch case to handle the each check box checked state and the focus to the editor
        /// </summary>
        /// <param name="sender">check box sender</param>
        /// <param name="e">check box's state</param>
        public void Handle_details_editor_focused(object sender, CheckedChangedEventArgs e)
        {
            // Matches by reference, so only these exact check box instances move focus; any other
            // sender is ignored.
            switch (sender)
            {
                case var details when ReferenceEquals(details, DCheckBox):
                    DetailsEntry.Focus();
                    break;
                case var summary when ReferenceEquals(summary, SCheckBox):
                    SummaryEntry.Focus();
                    break;
                case var person when ReferenceEquals(person, PCheckBox):
                    PersonNameEntry.Focus();
                    break;
                case var personEmail when ReferenceEquals(personEmail, EmailCheckBox):
                    EmailEntry.Focus();
                    break;
                case var personTele when ReferenceEquals(personTele, PhoneCheckBox):
                    PhoneEntry.Focus();
                    break;
            }
        }

        /// <summary>
        /// Looks in page resources first and then in application resources; a key missing from both
        /// throws from the application dictionary.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Item template showing an icon inside a rounded frame
        /// </summary>
        private DataTemplate CreateIconTemplate()
        {
            // The factory runs once per item, so each item gets its own controls.
            return new DataTemplate(() =>
            {
                var iconImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 25,
                    WidthRequest = 60,
                    Margin = new Thickness(0, 5, 5, 5)
                };
                // Source comes from each item's IconUri property.
                iconImage.SetBinding(Image.SourceProperty, "IconUri");

                var iconLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                iconLayout.Children.Add(iconImage);

                return new Frame
                {
                    HeightRequest = 50,
                    WidthRequest = 50,
                    AutomationId = "RoundedCornerFrameView",
                    HasShadow = false,
                    Style = (Style)GetStaticResource("FrameStyle"),
                    Content = iconLayout
                };
            });
        }

        /// <summary>
        /// Item template showing an attachment thumbnail with a delete icon
        /// </summary>
        private DataTemplate CreateAttachmentTemplate()
        {
            return new DataTemplate(() =>
            {
                var thumbnail = new Image
                {
                    AutomationId = "attachmentThumbNail",
                    HeightRequest = 80,
                    Margin = new Thickness(0, 5, 0, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 50
                };
                // TwoWay lets a change to the image source flow back to the item's DocImageSource.
                thumbnail.SetBinding(Image.SourceProperty, "DocImageSource", BindingMode.TwoWay);

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteImage");
                // The parameter is the bound item itself, so DeleteImage receives the attachment
                // that should be removed.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var deleteIcon = new Label
                {
                    AutomationId = "InfoIcon",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = (Color)GetStaticResource("TankerRed"),
                    Style = (Style)GetStaticResource("backNavigationFontAwesome"),
                    Text = "\uF00D"
                };

                var deleteLayout = new Grid
                {
                    AutomationId = "DeleteIconLayout",
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 30
                };
                // The gesture sits on the 30x30 grid rather than the label, which gives a larger
                // tap target than the glyph alone.
                deleteLayout.GestureRecognizers.Add(deleteTap);
                deleteLayout.Children.Add(deleteIcon);

                var attachmentGrid = new Grid();
                // Both children share the single cell; the delete layout is added last so it draws
                // over the thumbnail's top-right corner.
                attachmentGrid.Children.Add(thumbnail);
                attachmentGrid.Children.Add(deleteLayout);

                return attachmentGrid;
            });
        }
    }
}
