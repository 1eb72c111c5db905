/*
 * Reads the user's office-mode setting into OfficeModeVal, then, when the top navigation page
 * allows it, awaits OfficeMode with that page and calls ResetStopWatch; IsTimeElapsed simply
 * forwards to this check.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Prism;
using Prism.Ioc;
using Prism.Unity;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer
{
    public partial class App : PrismApplication
    {
        public static Stopwatch stopWatch = new Stopwatch();
        public static bool IsSessionOut = false;

        async Task<bool> ShowOfficerMode()
        {
            bool yesOrNo = false;
            try
            {
                ISettingService _settingsService = Container.Resolve<ISettingService>();
                OfficeMode officeMode = await _settingsService.GetOfficeModeSettingUser();

                // A missing setting counts as office mode off.
                if (officeMode == null)
                    OfficeModeVal = false;
                else
                    OfficeModeVal = officeMode.OfficeModeValue;

                // Yields null when there is no app, main page or navigation, or when the stack is
                // empty.
                Page page = Current?.MainPage?.Navigation?.NavigationStack.LastOrDefault();

                // An unknown top page always proceeds, even with office mode off; otherwise office
                // mode must be on and the top page must not be LoginSeafarerPage, matched by type
                // name.
                if (page == null || (page.GetType().Name != "LoginSeafarerPage" && OfficeModeVal))
                {
                    yesOrNo = await OfficeMode(page);

                    ResetStopWatch();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in OfficeMode itself, yields false instead of throwing.
                return false;
            }

            return yesOrNo;
        }

        /// <summary>
        /// The office-mode idle check: true when office mode is on, the idle minute has passed and
        /// the session was ended (the login page is then shown).
        /// </summary>
        public Task<bool> IsTimeElapsed()
        {
            return ShowOfficerMode();
        }

        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(App));
        }
    }
}
