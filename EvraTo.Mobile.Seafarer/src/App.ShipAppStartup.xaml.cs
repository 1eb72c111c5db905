using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Telerik.Documents.Primitives;
using EvraTo.Mobile.Base.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Data.Services.Http;
using EvraTo.Mobile.Seafarer.Data.Services.Repository;
using EvraTo.Mobile.Seafarer.Models.SignalR;
using EvraTo.Mobile.Seafarer.Pages.Equipment;
using EvraTo.Mobile.Seafarer.Pages.ShipPage;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Views;
using ContinuationPage = EvraTo.Mobile.Seafarer.Pages.ShipPage.ContinuationPage;
using Device = Xamarin.Forms.Device;
using DocumentsSource = EvraTo.Mobile.Seafarer.CustomControls.DocumentsSource;
using Rg.Plugins.Popup.Extensions;
using EvraTo.Mobile.Seafarer.Extensions;
using EvraTo.Mobile.Seafarer.Helper;

namespace EvraTo.Mobile.Seafarer
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App
    {
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Pages
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>(nameof(LoginPage));
            containerRegistry.RegisterForNavigation<UserProfilePage, UserProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<RequiredSettingsPage, RequiredSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<RequisitionPage, RequisitionPageViewModel>();
            containerRegistry.RegisterForNavigation<SetFavouriteShipPage, SetFavouriteShipPageViewModel>();
            containerRegistry.RegisterForNavigation<ShipListPage, ShipListPageViewModel>(nameof(ShipListPage));
            containerRegistry.RegisterForNavigation<GarbageListPage, GarbageListPageViewModel>();
            containerRegistry.RegisterForNavigation<PurchaseListPage, PurchaseListPageViewModel>();
            containerRegistry.RegisterForNavigation<ContinuousImprovementPage, ContinuousImprovementPageViewModel>();
            containerRegistry.RegisterPopupDialogNavigation<NewsPopupPage, NewsPopupPageViewModel>(
                nameof(NewsPopupPage)
            );
            containerRegistry.RegisterForNavigation<EquipmentListPage, EquipmentListPageViewModel>();
            containerRegistry.RegisterForNavigation<TasksPage, TasksPageViewModel>();
            containerRegistry.RegisterForNavigation<ServiceProviderListPage, ServiceProviderListPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsListPage, SettingsListPageViewModel>();
            containerRegistry.RegisterForNavigation<UseLoginCodePage, UseLoginCodePageViewModel>();
            containerRegistry.RegisterForNavigation<OperationPage, OperationPageViewModel>();
            containerRegistry.RegisterForNavigation<GenerateUrlPasscodeIDPage, GenerateUrlPasscodeIDPageViewModel>();
            containerRegistry.RegisterForNavigation<ManageLocationPage, ManageLocationPageViewModel>();
            containerRegistry.RegisterForNavigation<ManageLocationQuantityPage, ManageLocationQuantityPageViewModel>(
                nameof(ManageLocationQuantityPage)
            );
            containerRegistry.RegisterForNavigation<ReportViewPage, ReportViewPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<PermissionListPage, PermissionListPageViewModel>();
            containerRegistry.RegisterForNavigation<PermissionDetailsPage, PermissionDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<PermissionSearchPage, PermissionSearchPageViewModel>();
            containerRegistry.RegisterForNavigation<CommentPageXF, CommentPageViewModel>();
            containerRegistry.RegisterForNavigation<NewComment, NewCommentViewModel>(nameof(NewComment));
            containerRegistry.RegisterForNavigation<EditComment, EditCommentViewModel>();
            containerRegistry.RegisterForNavigation<AddLocationPage, AddLocationPageViewModel>();
            containerRegistry.RegisterForNavigation<ReceiveStockSender, ReceiveStockSenderViewModel>();
            containerRegistry.RegisterForNavigation<OperationPermissionQuantity, OperationPermissionQuantityViewModel>();
            containerRegistry.RegisterForNavigation<OperationPermissionItem, OperationPermissionItemViewModel>();
            containerRegistry.RegisterForNavigation<PermissionOrders, PermissionOrdersViewModel>(
                nameof(PermissionOrders)
            );
            containerRegistry.RegisterForNavigation<OperationHistoryPage, OperationHistoryPageViewModel>();
            containerRegistry.RegisterForNavigation<ReceiveOrderItem, ReceiveOrderItemViewModel>();
            containerRegistry.RegisterForNavigation<AddNewItem, AddNewItemViewModel>();
            containerRegistry.RegisterForNavigation<NewUsedOrders, NewUsedOrderViewModel>();
            containerRegistry.RegisterForNavigation<EquitementDetailsPage, EquitementDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<PermitToWorkPage, PermitToWorkViewModel>();
            containerRegistry.RegisterForNavigation<PermitToWorkEditPage, PermitToWorkEditViewModel>();
            containerRegistry.RegisterForNavigation<HoursPage, HoursViewModel>();
            containerRegistry.RegisterForNavigation<VerifyHoursPage, VerifyHoursViewModel>();
            containerRegistry.RegisterForNavigation<GenerateReportListPage, GenerateReportListPageViewModel>();
            containerRegistry.RegisterForNavigation<TaskDetailsPage, TaskDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<AddNewPTWPage, AddNewPTWPageViewModel>();
            containerRegistry.RegisterForNavigation<TaskWorkHoursPage, TaskWorkHoursPageViewModel>();
            containerRegistry.RegisterForNavigation<AttachmentPage, AttachmentPageViewModel>();
            containerRegistry.RegisterForNavigation<CameraPage>();
            containerRegistry.RegisterForNavigation<MainAttachmentPage, MainAttachmentPageViewModel>();
            containerRegistry.RegisterForNavigation<PreviewPage>(nameof(PreviewPage));
            containerRegistry.RegisterForNavigation<WritingPenSettingsPage>();
            containerRegistry.RegisterForNavigation<GuidelinesPage>();
            containerRegistry.RegisterForNavigation<WPKeyboardPage>();
            containerRegistry.RegisterForNavigation<EventsDetailsPage>();
            containerRegistry.RegisterForNavigation<QualityPage>();
            containerRegistry.RegisterForNavigation<ReportedQualityPage, ReportedQualityPageViewModel>();
            containerRegistry.RegisterForNavigation<AddEventPage, AddEventPageViewModel>();
            containerRegistry.RegisterForNavigation<AddNewEqpPage, AddNewEqpPageViewModel>();
            containerRegistry.RegisterForNavigation<EditEqpInfoPage, EditEqpInfoPageViewModel>();
            containerRegistry.RegisterForNavigation<StockPurchasePage, StockPurchasePageViewModel>();
            containerRegistry.RegisterForNavigation<NetworkPage, NetworkPageViewModel>();
            containerRegistry.RegisterForNavigation<ArchivedFilesPage, ArchivedFilesPageViewModel>();
            containerRegistry.RegisterForNavigation<ManageReceiveStockPage, ManageReceiveStockPageViewModel>();
            containerRegistry.RegisterForNavigation<ContinuationPage, ContinuationPageViewModel>();
            // Dialogs
            containerRegistry.RegisterPopupDialogNavigation<ECCommentPage, ECCommentPageViewModel>(
                nameof(ECCommentPage)
            );
            containerRegistry.RegisterPopupDialogNavigation<AlertPopup, AlertPopupViewModel>(nameof(AlertPopup));
            containerRegistry.RegisterPopupDialogNavigation<YesNoPopup, YesNoPopupViewModel>();
            containerRegistry.RegisterPopupDialogNavigation<PopUpEmotion>(nameof(PopUpEmotion));
            containerRegistry.RegisterPopupDialogNavigation<FeedBackPopUp>(nameof(FeedBackPopUp));
            containerRegistry.RegisterPopupDialogNavigation<CocDialogView, CocViewModel>();
            containerRegistry.RegisterPopupDialogNavigation<NotificationCheckDialogView, NotificationCheckViewModel>();
            containerRegistry.RegisterPopupDialogNavigation<FooterDialogView>(nameof(FooterDialogView));
            containerRegistry.RegisterPopupDialogNavigation<EmojiSelectionView>(nameof(EmojiSelectionView));
            containerRegistry.RegisterPopupDialogNavigation<EquipmentFilterDialog, EquipmentFilterDialogViewModel>(
                nameof(EquipmentFilterDialog)
            );
            containerRegistry.RegisterPopupDialogNavigation<CreateNewWorkPermitView, CreateNewWorkPermitViewModel>(
                nameof(CreateNewWorkPermitView)
            );
            containerRegistry.RegisterPopupDialogNavigation<PermittoWorkDialog, PermitToWorkViewModel>(
                nameof(PermittoWorkDialog)
            );
            containerRegistry.RegisterPopupDialogNavigation<PermittoWorkCreateDialog, PermitToWorkViewModel>(
                nameof(PermittoWorkCreateDialog)
            );
            containerRegistry.RegisterPopupDialogNavigation<AlarmEventOptionsDialog, AlarmEventOptionsDialogViewModel>();
            containerRegistry.RegisterPopupDialogNavigation<ConfirmOptionsPopup, ConfirmOptionsPopupViewModel>();
            containerRegistry.RegisterPopupDialogNavigation<MultiLingualSettingsDialog>(nameof(MultiLingualSettingsDialog));
            containerRegistry.RegisterPopupDialogNavigation<ArchiveFileOptionsPopup>(nameof(ArchiveFileOptionsPopup));
            containerRegistry.RegisterPopupDialogNavigation<NetworkOptionPopup>(nameof(NetworkOptionPopup));
            containerRegistry.RegisterPopupDialogNavigation<ManageAttachment,ManageAttachmentPageViewModel>(nameof(ManageAttachment));

            // Services
            containerRegistry.RegisterSingleton<IRepositoryService, RepositoryService>();
            containerRegistry.RegisterSingleton<IContinuousImprovementService, ContinuousImprovementService>();
            containerRegistry.RegisterInstance<IAppRestClient>(
                new AppRestClient(
                    new System.Uri(
                        $"{Base.Helpers.Current.InventoryApiBaseUrl}/{System.String.Format(ApiResourceRepository.DbVersion, Base.Helpers.Current.CurrentDbVersion)}"

                    )
                )
            );
            containerRegistry.RegisterSingleton<IHubClient, Services.HubClient>();
            containerRegistry.RegisterSingleton<IFTPService, FTPService>();
            containerRegistry.RegisterSingleton<ILibrary, Library>();
            containerRegistry.RegisterSingleton<IModuleCatalog, SeafarerModuleCatalog>();
            containerRegistry.RegisterInstance<AppDatabase>(new AppDatabase(DependencyService.Get<IBaseUrl>().DbPath));
            //FTP API
            containerRegistry.RegisterInstance<IFTPAppRestClient>(
                new FTPAppRestClient(
                    new System.Uri(
                        $"{Base.Helpers.Settings.FTPBaseUrl}{Base.Helpers.Current.FtpDbVersion}"
                    )
                )
            );
            containerRegistry.RegisterSingleton<IAnalyticsService, AnalyticsService>();
        }
        

        protected override async void OnInitialized()
        {

            AppVersionCheck();
        }

        protected override void OnStart()
        {
            AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;

            //Configure by Version For Build

#if STG || PRD
            AppCenter.Start(
             "android=<android-app-secret>;" + "ios=",
             typeof(Analytics),
             typeof(Crashes));
            Base.Helpers.Current.IsDeveloper = false;
#elif DEV
            AppCenter.Start(
             "android=<android-app-secret>;" + "ios=",
             typeof(Analytics),
             typeof(Crashes));
            Base.Helpers.Current.IsDeveloper = false;
#else
            AppCenter.Start(
             "android=<android-app-secret>;" + "ios=<ios-app-secret>;" + "uwp=<uwp-app-secret>",
             typeof(Analytics),
             typeof(Crashes));
            Base.Helpers.Current.IsDeveloper = true;
#endif

        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
