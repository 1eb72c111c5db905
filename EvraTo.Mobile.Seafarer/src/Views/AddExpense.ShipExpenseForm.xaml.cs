/*
 * Code-behind for the expense entry page, covering the header step and the line-item step. Both
 * constructors queue OnAppearingAsync on the main thread. It loads the selected ship from the
 * local database and shows whichever step view the view model enables. It then fills the currency
 * and activity pickers from the web API and selects the stored values. Last, it sets dates, reason
 * texts and the Next button caption from the expense status. Button handlers give haptic feedback
 * and forward the button's text to AddExpenseViewModel, so the captions chosen here steer what the
 * view model does.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.Helpers;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.ViewModels;
using Telerik.XamarinForms.ImageEditor;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddExpense : BaseViewMasterDetail
    {
        /// <summary>
        /// Passes false to the base class and leaves isEdit at its default. Startup work is queued
        /// on the main thread after InitializeComponent so that named controls exist. Any exception
        /// is shown as an alert with its message appended.
        /// </summary>
        public AddExpense() : base(false)
        {
            InitializeComponent();
            // The async lambda is not awaited by the constructor, so its failures can only be
            // handled inside it; the try/catch turns them into an alert instead of letting them
            // escape the queued callback.
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    await OnAppearingAsync();
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(
                                    Resource.LblErrorOccurredResponseTitle,
                               (Resource.LblErrorOccurredResponse) + ex.Message,
                                    Resource.BtnErrorOccurredResponseOkay);
                }
            });
        }

        /// <summary>
        /// Same startup sequence as the parameterless constructor, but forwards isEdit to the base
        /// class; HeadActPicChangePositon reads the view model's IsEdit to decide on the "Save"
        /// caption.
        /// </summary>
        public AddExpense(bool isEdit = false) : base(false, isEdit: isEdit)
        {
            InitializeComponent();
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    await OnAppearingAsync();
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(
                                    Resource.LblErrorOccurredResponseTitle,
                               (Resource.LblErrorOccurredResponse) + ex.Message,
                                    Resource.BtnErrorOccurredResponseOkay);
                }
            });
        }

        /// <summary>
        /// Each read builds a new ControlTemplate, and its factory method runs once for every
        /// control that applies it.
        /// </summary>
        public ControlTemplate PickerPlaceholderTemplate => new ControlTemplate(CreatePickerPlaceholderLabel);

        public ControlTemplate PickerDisplayTemplate => new ControlTemplate(CreatePickerDisplayLabel);

        /// <summary>
        /// Looks in the page's own resource dictionary first and falls back to the application
        /// dictionary, so a page-level key of the same name wins.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private View CreatePickerPlaceholderLabel()
        {
            // The casts require the "labelHeaderDarkGreenSize16" resource to be a Style and "teal"
            // to be a Color.
            var label = new Label
            {
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16"),
                TextColor = (Color)FindStaticResource("teal"),
                VerticalOptions = LayoutOptions.Center
            };
            // TemplateBinding reads Placeholder and, below, ToggleCommand from the templated
            // control, so tapping the label runs that control's toggle.
            label.SetBinding(Label.TextProperty, new TemplateBinding("Placeholder"));

            var toggleGesture = new TapGestureRecognizer();
            toggleGesture.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("ToggleCommand"));
            label.GestureRecognizers.Add(toggleGesture);

            return label;
        }

        /// <summary>
        /// Mirrors the placeholder label but binds DisplayString and relies only on the semibold
        /// style for its look.
        /// </summary>
        private View CreatePickerDisplayLabel()
        {
            var label = new Label
            {
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16SemiBold")
            };
            label.SetBinding(Label.TextProperty, new TemplateBinding("DisplayString"));

            var toggleGesture = new TapGestureRecognizer();
            toggleGesture.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("ToggleCommand"));
            label.GestureRecognizers.Add(toggleGesture);

            return label;
        }

        private async void Next_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
            var clickedButton = sender as Button;
            // Step1Action receives the caption, which OnAppearingAsync may have changed to "Save",
            // Edit or Reopen, so the same button leads to different actions.
            await (bindingContext as AddExpenseViewModel).Step1Action(clickedButton.Text);
        }

        /// <summary>
        /// Replaces the label's content with two spans, the new text in regular grey followed by "
        /// See More." in bold blue; only FormattedText is set.
        /// </summary>
        private void Label_TextChanged(object sender, TextChangedEventArgs e)
        {
            var label = (Label)sender;
            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = e.NewTextValue, FontSize = 13, TextColor = Color.FromHex("#404040"), FontFamily = "Roboto-Regular" });
            formattedString.Spans.Add(new Span { Text = " See More.", FontSize = 13, TextColor = Color.FromHex("#1196B5"), FontFamily = "Roboto-Bold" });

            label.FormattedText = formattedString;
        }

        private async void EditExpenseHeader_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
            var viewModel = bindingContext as AddExpenseViewModel;

            //post pagesequenceclose
            MessagingCenter.Send<object>(this, "PageSequenceClose");

            await viewModel.NavigateToHeaderfromHistoryView(Action.Edit);
        }

        private void CloseCommentView_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
        }

        private void ShowCommentOverlay_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
        }

        private async void CancelLineItem_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
            // Resets the category picker border to neutral grey before the line-item entry is
            // cancelled.
            CategoryPicker.CustomPickerBorderColor = Color.FromHex("#E8E8E8");
            await (bindingContext as AddExpenseViewModel).CancelLineAdd();
        }

        private async void SaveLineItem_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);     
            var clickedButton = sender as Button;
            System.Diagnostics.Debug.WriteLine(clickedButton.Text);
            // The caption is logged to debug output and then passed on, so Step2Action also
            // branches on the button text.
            await (bindingContext as AddExpenseViewModel).Step2Action(clickedButton.Text);

        }
        private void PrepaidCard_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
        }

        private void BankAccount_Clicked(object sender, EventArgs e)
        {
            HapticFeedback.Perform(HapticFeedbackType.Click);
            (bindingContext as AddExpenseViewModel).CheckSwitchState(BankAccount, PrepaidCard);
        }

        /// <summary>
        /// Fetches the currency list only while DepCurItems is empty, so repeat calls reuse the
        /// loaded items. Every failure path alerts and returns with the list still empty, which
        /// makes the caller skip selection.
        /// </summary>
        async Task PopDepCurPickerLoadItems()
        {
            AddExpenseViewModel viewModel = bindingContext as AddExpenseViewModel;
            //Load Depcurpicker
            if(viewModel.DepCurItems.Count == 0)
            {
                var handler = new SemaphoreSlimHandler();
                var httpClient = new HttpClient(handler);

                var urlToGetDepCurPicker = $"{Constants.BaseUrl}/api/CategoryDepCurAPI/GetDepCurList";
                var responseUrlToGetDepCurPicker = await httpClient.GetAsync(urlToGetDepCurPicker);

                // Any status other than 200 is reported with its code and stops the load.
                if (responseUrlToGetDepCurPicker.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    await Application.Current.MainPage.DisplayAlert(
                                    Resource.LblErrorOccurredResponseTitle,
                               (Resource.LblErrorOccurredResponse) + responseUrlToGetDepCurPicker.StatusCode,
                                    Resource.BtnErrorOccurredResponseOkay);
                    return;
                }

                var json = await responseUrlToGetDepCurPicker.Content.ReadAsStringAsync();
                // The response is an envelope: hasError reports a server-side failure, and
                // jsonData holds a second JSON string with the actual payload.
                var result = JsonConvert.DeserializeObject<ReturnDynamicAPIResult>(json);

                if (result.hasError)
                {
                    await Application.Current.MainPage.DisplayAlert(
                                  Resource.LblErrorOccurredResponseTitle,
                              (Resource.ErrorMessageGetDepCur),
                                  Resource.BtnErrorOccurredResponseOkay);
                    return;
                }

                if (responseUrlToGetDepCurPicker.IsSuccessStatusCode)
                {
                    // jsonData is parsed again as dynamic, and each element of its result array
                    // supplies a dC_SHORT_NAME and a dC_CODE for one picker item.
                    var reslist = JsonConvert.DeserializeObject<dynamic>(result.jsonData);

                    foreach (var item in reslist.result)
                    {
                        viewModel.DepCurItems.Add(new SelectItemViewModel((string)item.dC_SHORT_NAME, (string)item.dC_CODE));
                    }
                }
            }
        }

        /// <summary>
        /// Loads activity types only while ActivityItems is empty. It then sends one more request
        /// per activity type, so the total is one plus the number of types.
        /// </summary>
        async Task PopHeadActPicLoadItems()
        {
            AddExpenseViewModel viewModel = bindingContext as AddExpenseViewModel;
            if (viewModel.ActivityItems.Count == 0)
            {
                var handler = new SemaphoreSlimHandler();
                var httpClient = new HttpClient(handler);

                var urlToGetHeadActPic = $"{Constants.BaseUrl}/api/ActivityTypeAPI/GetActivityTypeList";
                var responseUrlToGetHeadActPic = await httpClient.GetAsync(urlToGetHeadActPic);

                if (responseUrlToGetHeadActPic.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    await Application.Current.MainPage.DisplayAlert(
                                    Resource.LblErrorOccurredResponseTitle,
                               (Resource.LblErrorOccurredResponse) + responseUrlToGetHeadActPic.StatusCode,
                                    Resource.BtnErrorOccurredResponseOkay);
                    return;
                }

                var json = await responseUrlToGetHeadActPic.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<ReturnDynamicAPIResult>(json);

                if (result.hasError)
                {
                    await Application.Current.MainPage.DisplayAlert(
                                  Resource.LblErrorOccurredResponseTitle,
                              ("ErrorDownload"),
                                  Resource.BtnErrorOccurredResponseOkay);
                    return;
                }

                if (responseUrlToGetHeadActPic.IsSuccessStatusCode)
                {
                    var reslist = JsonConvert.DeserializeObject<dynamic>(result.jsonData);

                    foreach (var item in reslist.result)
                    {
                        // Embeds viewModel.SelectedShip.ID, which is why OnAppearingAsync assigns
                        // SelectedShip before it loads the pickers.
                        var getUrl = $"{Constants.BaseUrl}/api/ExpenseHeaderAPI/GetHeadActExpenseById?ID=" + (int)item.ID + "&SelectedUserShipID=" + viewModel.SelectedShip.ID;
                        var responseGetHeadAct = await httpClient.GetAsync(getUrl);

                        if (responseGetHeadAct.IsSuccessStatusCode)
                        {
                            var returnGet = await responseGetHeadAct.Content.ReadAsStringAsync();
                            var resHeadItem = JsonConvert.DeserializeObject<string>(returnGet);
                            // An activity is listed only when the per-ship check returns something
                            // other than the string "Done". An activity whose check request fails
                            // is also left out, with no alert.
                            if (resHeadItem != "Done")
                            {
                                viewModel.ActivityItems.Add(new SelectItemViewModel((string)item.Name, Convert.ToString((int)item.ID)));
                            }
                        }
                    }

                }
            }
        }

        async Task DepCurPickerChangePosition(AddExpenseViewModel viewModel)
        {
            // The selection logic runs after loading, and only when at least one item arrived.
            await PopDepCurPickerLoadItems();
            if (viewModel.DepCurItems.Count > 0)
            {
                if (viewModel.DepCur == null)
                {
                    // With no stored currency, the picker is set to the fixed position 30 of the
                    // loaded list.
                    CurrencyPicker.SelectedIndex = 30;
                }
                else if (viewModel.DepCur != null)
                {
                    // Matches DepCur against item IDs. When nothing matches, FirstOrDefault yields
                    // null and IndexOf returns -1, which leaves the picker with no selection.
                    var idx = viewModel.DepCurItems.IndexOf(viewModel.DepCurItems.Where(x => x.ID == viewModel.DepCur).FirstOrDefault());
                    CurrencyPicker.SelectedIndex = idx;
                }
            }
        }

        async Task HeadActPicChangePositon(AddExpenseViewModel viewModel)
        {
            await PopHeadActPicLoadItems();
            if (viewModel.ActivityItems.Count > 0)
            {
                if (viewModel.ExpenseActivityTitle == null)
                {
                    HeaderActivityPicker.SelectedIndex = 0;
                }
                else if (viewModel.ExpenseActivityTitle != null)
                {
                    // ExpenseActivityTitle is converted to a string to compare with the string IDs
                    // built from the activity's integer ID; an unmatched value gives index -1.
                    var idx = viewModel.ActivityItems.IndexOf(viewModel.ActivityItems.Where(x => x.ID == Convert.ToString(viewModel.ExpenseActivityTitle)).FirstOrDefault());
                    HeaderActivityPicker.SelectedIndex = idx;
                }

                // Only a drafted expense opened for editing gets "Save", and Next_Clicked then
                // passes "Save" to Step1Action.
                if (viewModel.Status == "Drafted" && viewModel.IsEdit)
                {
                    Next.Text = "Save";
                }

            }
        }

        /// <summary>
        /// Is queued on the main thread from the constructor and is not awaited, so it can still be
        /// running after the page is shown. Every pass is driven by bindingContext, and the body is skipped when it is
        /// not an AddExpenseViewModel.
        /// </summary>
        async Task OnAppearingAsync()
        {
            // On iOS the keyboard offset of AddExpenseName is 80 while offline and 0 otherwise.
            if (Device.RuntimePlatform == Device.iOS)
            {
                System.Diagnostics.Debug.WriteLine("Device.RunTime platform" + Device.RuntimePlatform);

                //internet connection check
                if (!IsConnected && IsConnected == false) {
                    AddExpenseName.KeyboardVerticalOffset = 80;
                }
                else
                    AddExpenseName.KeyboardVerticalOffset = 0;
            }

            AddExpenseViewModel viewModel = bindingContext as AddExpenseViewModel;

            if (viewModel != null)
            {
                //get local saving
                viewModel.SelectedShip = await GetSelectedUserShip();
                // Bank account is checked by default each time this runs.
                BankAccount.IsChecked = true;
                if (viewModel.Step1View)
                {
                    Step1View.IsVisible = true;

                    // The header step publishes its three pickers tagged "Header", and the
                    // line-item step publishes its two pickers tagged "LineItem". Because the
                    // tuple types differ, a subscriber must expect the exact tuple type to receive
                    // each message.
                    var parameters = Tuple.Create(HeaderActivityPicker, AssignmentPicker, CurrencyPicker, "Header");

                    MessagingCenter.Send(this, "BadgeThis", parameters);
                }

                if (viewModel.Step2View)
                {
                    Step2View.IsVisible = true;
                    // Receipts are loaded only for the line-item step.
                    viewModel.LoadReceipts();

                    //post pagesequenceclose
                    MessagingCenter.Send<object>(this, "PageSequenceClose");

                    //post badge env
                    var parameters = Tuple.Create(ItemCurrencyPicker, CategoryPicker, "LineItem");
                    MessagingCenter.Send(this, "BadgeThis", parameters);
                }

                // The pickers are filled only when the view model is not waiting, currency first
                // and then activity, one after the other.
                if (!viewModel.IsWaiting)
                {
                    await DepCurPickerChangePosition(viewModel);
                    await HeadActPicChangePositon(viewModel);
                }

                if (viewModel.Status == Constants.Status_Rejected)
                {
                    if (RejectedDate != null)
                    {
                        // The date is shown as day, full month name and four-digit year; a null
                        // ApprOrRejDate sets the text to null.
                        RejectedDate.Text = viewModel.ApprOrRejDate?.ToString("d MMMM yyyy");
                    }


                    if (RejectedReason != null)
                    {
                        // A null or empty comment clears the reason; otherwise the text is
                        // Constants.Reason, a colon, and the output of
                        // LabelHelper.GetLoopCommentString for the comment.
                        if (!string.IsNullOrEmpty(viewModel.Comment))
                        {
                            var commentArr = viewModel.Comment.Split(',');
                            var revisedComment = String.Join(",", commentArr);

                            RejectedReason.Text = Constants.Reason + ": " + LabelHelper.GetLoopCommentString(revisedComment);
                        }
                        else
                        {
                            RejectedReason.Text = string.Empty;
                        }
                    }

                    // Copying the decision date into SubmittedDate makes the SubmittedDate label
                    // visible in the check further down.
                    viewModel.SubmittedDate = viewModel.ApprOrRejDate;
                    

                    // A rejection carrying the permission-lack comment sets both reopen flags and
                    // changes the button to Reopen, which Next_Clicked then forwards.
                    if(viewModel.Comment == Constants.PermissionLackOfComment)
                    {
                        viewModel.Reopen = true;
                        viewModel.ReopenWorkflow = true;
                        Next.Text = Constants.Reopen;
                    }

                }
                if (viewModel.Status == Constants.Status_Approved)
                {
                    if (ApprovedDate != null)
                    {
                        ApprovedDate.Text = viewModel.ApprOrRejDate?.ToString("d MMMM yyyy");
                    }

                    viewModel.SubmittedDate = viewModel.ApprOrRejDate;

                }
                // These status checks run in sequence, so the Next caption set last wins. For
                // example, a Submitted expense ends with Edit even if the Drafted check earlier
                // set "Save".
                if (viewModel.Status == Constants.Status_Submitted)
                {
                    Next.Text = Constants.Edit;
                }
                if (viewModel.ProcessDate.HasValue)
                {
                    ProcessDate.IsVisible = true;
                }
                // The submitted-date label shows for any status with a SubmittedDate, including
                // the rejected and approved ones that copied it above, and always for Submitted.
                if (viewModel.SubmittedDate.HasValue || viewModel.Status == Constants.Status_Submitted)
                {
                    SubmittedDate.IsVisible = true;
                }
                if (viewModel.Status == Constants.Status_Correction)
                {
                    // The Correction status reuses the RejectedDate label for its date. Unlike the
                    // rejected branch, only a null comment clears the reason, so an empty comment
                    // still gets the Correction prefix.
                    RejectedDate.Text = viewModel.ApprOrRejDate?.ToString("d MMMM yyyy");
                    if (viewModel.Comment != null)
                    {
                        var commentArr = viewModel.Comment.Split(',');
                        var revisedComment = String.Join(",", commentArr);
                        CorrectionReason.Text = Constants.Correction + ": " + LabelHelper.GetLoopCommentString(revisedComment);
                    }
                    else
                    {
                        CorrectionReason.Text = string.Empty;
                    }

                    // Same reopen handling as the rejected branch, triggered by the same comment.
                    if (viewModel.Comment == Constants.PermissionLackOfComment)
                    {
                        viewModel.Reopen = true;
                        viewModel.ReopenWorkflow = true;
                        Next.Text = Constants.Reopen;
                    }
                }
            }
        }

        private void AddExpenseValueChanged(object sender, EventArgs e)
        {
        }

        private void AddItemValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads the stored ship as a JSON string from the local database and deserializes it.
        /// Nothing here is awaited, so it completes synchronously despite returning a Task.
        /// </summary>
        async Task<ShipListView> GetSelectedUserShip()
        {
            string jsonShip = App.ApplicationDatabase.GetSelectedUserShip();
            return JsonConvert.DeserializeObject<ShipListView>(jsonShip);
        }

        private void LineItemDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {

        }
    }
}
