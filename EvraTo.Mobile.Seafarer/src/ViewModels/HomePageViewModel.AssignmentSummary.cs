/*
 * Builds the home page's assignment summary card from the seafarer's bio and a given current
 * assignment, then persists it. SetHomePageProperties fills a NextAssignmentResponse from
 * SeafarerBio and may raise a feedback popup when the seafarer is onboard. It then derives an
 * IsEmbark flag that decides whether the card shows the upcoming assignment or the current one,
 * and every later display field branches on it. After raising a property change, it saves the
 * summary and each non-null assignment through the setting service.
 */
using Plugin.Media;
using Plugin.Permissions.Abstractions;
using Prism.Navigation;
using System;
using Xamarin.Essentials;
using EvraTo.Mobile.Seafarer.CustomControls;
using Prism.Unity;
using Microsoft.AppCenter.Analytics;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Data;
using System.Threading.Tasks;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Event;
using Rg.Plugins.Popup.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public partial class HomePageViewModel : SeafarerBaseViewModel
    {
        public async Task SetHomePageProperties(Assignment currentAssignment)
        {
            // Stored on the bio first so the initializer below reads the new assignment.
            SeafarerBio.CurrentAssignment = currentAssignment;
            NextAssignment = new NextAssignmentResponse()
            {

                CrewId = SeafarereCrewID,
                CurrentStatus = SeafarerBio.STS_FriendlyName,
                Firstname = SeafarerBio.CRW_ForeName,
                CurrentAssignment = SeafarerBio.CurrentAssignment,
                AttachmentCount = SeafarerBio.AttachmentCount,
                ShowAttachmentCount = SeafarerBio.AttachmentCount != 0,
                CurrentFriendlyStatus = SeafarerBio.STS_FriendlyName
            };


            // This check compares the status exactly to "ONBOARD", unlike the trimmed,
            // case-insensitive test used for IsEmbark below.
            if (NextAssignment?.CurrentAssignment != null && NextAssignment?.CurrentStatus == "ONBOARD")
            {
                AppSetting appSetting = await _settingService.GetSettingForLatestUser();
                string allowFeedback = appSetting?.SettingValue;
                string setId = NextAssignment?.CurrentAssignment.SetId;


                // With a null result, a popup is created, the set id is published on
                // InputFeedBackEvent, and then the popup is pushed.
                InputFeedBack inputFeedBack = await _settingService.GetInputFeedBack(allowFeedback, setId);

                _inputFeedBack = inputFeedBack;
                if (_inputFeedBack is null)
                {
                    _feedBackPopUp = new FeedBackPopUp();
                    _eventAggregator.GetEvent<InputFeedBackEvent>().Publish(setId);

                    await PopupNavigation.Instance.PushAsync(_feedBackPopUp);

                }

            }



            // Three-way flag: true when the status is non-empty, not onboard and a next assignment
            // exists; otherwise false when a current assignment exists and the status is onboard,
            // else null. E.g. " Onboard " with a current assignment gives false, "On leave" with a
            // next assignment gives true, "On leave" with none gives null.
            NextAssignment.IsEmbark = string.IsNullOrEmpty(SeafarerBio.STS_FriendlyName)
                || SeafarerBio.STS_FriendlyName.Trim().ToLower().Equals("onboard")
                || NextAssignment.NextAssignment is null
                ? NextAssignment.CurrentAssignment != null && !string.IsNullOrEmpty(NextAssignment.CurrentStatus)
                && NextAssignment.CurrentStatus.Trim().ToLower().Equals("onboard") ? false : null : true;

            // Only true selects the next assignment; false and null both fall back to the current
            // one here and in the similar choices below.
            NextAssignment.SignDate = NextAssignment.IsEmbark == true ?
                NextAssignment.NextAssignment?.StartDate.ToString($"{CommonResourceConstants.ApplicationDateFormat}") :
                NextAssignment.CurrentAssignment?.EndDate.ToString($"{CommonResourceConstants.ApplicationDateFormat}");

            NextAssignment.PortLocation = NextAssignment.IsEmbark == true ? NextAssignment.NextAssignment?.EmbarkationPortName : NextAssignment.CurrentAssignment?.DisembarkationPortName;

            NextAssignment.VesselName = NextAssignment.IsEmbark == true ? NextAssignment.NextAssignment?.VesselName : NextAssignment.CurrentAssignment?.VesselName;

            // Unlike the fields above, a null IsEmbark yields no date, so RemainingDays becomes
            // null and the font size 0.
            DateTime? estimatedDateTime =
               NextAssignment.IsEmbark == true && NextAssignment.NextAssignment != null ?
               NextAssignment.NextAssignment.StartDate : (NextAssignment.IsEmbark == false && NextAssignment.CurrentAssignment != null) ? NextAssignment.CurrentAssignment.EndDate : (DateTime?)null;

            // The days until the end date when signing off, or until the start date when
            // embarking. With no date the result is null.
            NextAssignment.RemainingDays = (estimatedDateTime - DateTime.Today)?.Days.ToString();

            NextAssignment.AssignmentId = NextAssignment.IsEmbark == true ? NextAssignment.NextAssignment?.SetId : NextAssignment.CurrentAssignment?.SetId;

            if (!string.IsNullOrWhiteSpace(NextAssignment.RemainingDays))//nbmanage long string in remainingdays
            {
                // Three or more characters get the smaller font: "7" or "-3" gives 50, "120" gives
                // 30.
                NextAssignment.RemainingDaysFontSize = NextAssignment.RemainingDays.Length > 2 ? 30 : 50;
            }
            else
            {
                NextAssignment.RemainingDaysFontSize = 0;
            }


            // Length of the chosen assignment in days, counting both ends: a start on day 1 and an
            // end on day 10 gives 9 + 1 = 10. Null when the chosen assignment is missing.
            NextAssignment.Loc = NextAssignment.IsEmbark != true ? (NextAssignment?.CurrentAssignment?.EndDate - NextAssignment?.CurrentAssignment?.StartDate)?.Days + 1
                : (NextAssignment?.NextAssignment?.EndDate - NextAssignment?.NextAssignment?.StartDate)?.Days + 1;



            NextAssignment.Rank = NextAssignment.IsEmbark == true ? NextAssignment?.NextAssignment?.RankDescription : NextAssignment?.CurrentAssignment?.RankDescription;



            // A missing assignment becomes 0, which also hides the count through
            // ShowServiceAttachmentCount.
            NextAssignment.ServiceAttachmentCount = (NextAssignment.IsEmbark != true ? NextAssignment?.CurrentAssignment?.AttachmentCount : NextAssignment?.NextAssignment?.AttachmentCount) ?? 0;

            NextAssignment.ShowServiceAttachmentCount = NextAssignment.ServiceAttachmentCount != 0;
            // The card binds to these members, filled in after NextAssignment was set.
            RaisePropertyChanged(nameof(NextAssignment));
            await _settingService.SaveAllNextAssignment(NextAssignment);

            // Each assignment is saved on its own after the summary, skipping whichever is null.
            if (NextAssignment.NextAssignment is not null)
                await _settingService.SaveAssignment(NextAssignment.NextAssignment);

            if (NextAssignment.CurrentAssignment is not null)
                await _settingService.SaveAssignment(NextAssignment.CurrentAssignment);
        }


    }
}
