/*
 * Displays one sea-service history record passed in through navigation, with localized labels for
 * vessel details, flag, type, rank and DWT. The constructor accepts several services but passes
 * only four of them to the base and keeps none.
 */
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class VesselDetailsPageViewModel : SeafarerBaseViewModel
    {
		private SeaServiceHistory _serviceHistory;
	   		 	  
		public VesselDetailsPageViewModel(IExceptionService exService,
										  ISecurityService securityService,
										  INavigationService navigationService,
										  IPageDialogService pageDialogService,
										  IEventAggregator eventAggregator,
										  ICrewingService crewingService,
										  IAppSettings appSettings) : base(exService, securityService, navigationService, eventAggregator)
		{
		}
		public SeaServiceHistory ServiceHistory { 
			get => _serviceHistory;
			set => SetProperty(ref _serviceHistory, value);
		}

		public override void OnNavigatingTo(NavigationParameters parameters)
		{
			base.OnNavigatingTo(parameters);
			List<string> keys = new List<string> { 
				"Vesseldetails",
				"Vesselflag",
				"Vesseltype",
				"RankTitle",
				"DWT"
			};
			SetSelectedLanguageByKey(keys);

			Busy = true;
			// Without a ServiceHistory parameter the property keeps its previous value, which is
			// null on a fresh instance. Busy is raised only around this synchronous read.
			if (parameters.ContainsKey("ServiceHistory"))
			{				
				ServiceHistory = parameters.GetValue<SeaServiceHistory>("ServiceHistory");
			}
			Busy = false;
		}
	}
}
