using Xamarin.Essentials;
using System.Collections.Generic;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Models.UI;
using Prism;
using Prism.Ioc;
using Prism.Services;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Events;
using System.Net.Http;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class DrawerPage : ContentPage
    {
        private ICollection<MenuModel> MenuList;

        private IEventAggregator _eventAggregator;

        /// <summary>
        /// MasterPage.xaml creates this page through this constructor, so _eventAggregator is null
        /// there.
        /// </summary>
        public DrawerPage() : this(null)
        {
        }

        public DrawerPage(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            InitializeComponent();

            // ItemSelected only fires when the selection changes, so clearing it after each tap
            // lets the same entry be chosen again and leaves no highlight.
            listView.ItemTapped += (object sender, ItemTappedEventArgs e) => { listView.SelectedItem = null; };

            
            MenuList = new List<MenuModel>();
        }

        protected override void OnAppearing()
        {
            // The list is rebuilt on every appearance, so repeated visits don't pile up duplicate
            // entries.
            this.MenuList = new List<MenuModel>();
            MenuList.Add(new MenuModel { PageName = "Feedbacks", PageNavigation = typeof(ErrorReportListPage), Icon = "rep_Icons.svg" });
            MenuList.Add(new MenuModel { PageName = "GPS Timestamps", PageNavigation = typeof(OfflineGpsTimeStamp), Icon = "Locations.svg" });
            MenuList.Add(new MenuModel { PageName = "Auto Sync", PageNavigation = typeof(AutoSyncPage), Icon = "Sync.svg" });
            MenuList.Add(new MenuModel { PageName = "Logout", PageNavigation = typeof(LoginPreview), Icon = "LogOut.svg" });

            SetMenuList();
        }
    }
}
