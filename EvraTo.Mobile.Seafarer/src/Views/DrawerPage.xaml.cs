/*
 * Builds the drawer's XAML layout and clears the list's selection after every tap, so a tapped row
 * does not stay highlighted.
 */
using Xamarin.Essentials;
using System.Collections.Generic;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services;
using Prism;
using Prism.Ioc;
using Prism.Services;
using Prism.Events;
using System.Net.Http;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class DrawerPage : ContentPage
    {
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Chains with null, so the event aggregator field stays null when this constructor is
        /// used.
        /// </summary>
        public DrawerPage() : this(null)
        {
        }

        public DrawerPage(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            InitializeComponent();

            listView.ItemTapped += (object sender, ItemTappedEventArgs e) => { listView.SelectedItem = null; };
        }
    }
}
