/*
 * Loads a stored job search into an edit page, where the user can change it, save it or delete it.
 * The constructor fetches the search and builds five localized dropdowns. It loads each one, then
 * copies into the view model the items whose Id matches one held by the stored search. It also
 * picks a delivery type from the search's email and mobile flags. Saving and deleting first show a
 * progress alert and do their work in that alert's callback. They then return to the main thread
 * to clear the loader, show a result alert and navigate back.
 */
using System;
using System.Linq;
using PelsaTix.Components.Alerts;
using PelsaTix.Components.Animations;
using PelsaTix.Components.Dropdown;
using PelsaTix.Components.Pills;
using PelsaTix.Helpers;
using PelsaTix.Models;
using PelsaTix.Models.Enums;
using PelsaTix.Models.ViewModels;
using PelsaTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlertViewModel = PelsaTix.Components.Alerts.AlertViewModel;

namespace PelsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSavedSearchPage : ContentPage
    {
        public EditSavedSearchPage()
        {
            InitializeComponent();

            // The view model wraps the search fetched by its Id string, and its save and delete
            // commands call this page's SaveSearch and DeleteSearch.
            _viewModel =
                new EditSavedSearchViewModel(Services.SavedSearchService.GetSavedSearch(_savedSearch.Id.ToString()))
                {
                    SaveSearchCommand = new Command(SaveSearch),
                    DeleteSearchCommand = new Command(DeleteSearch)
                };
            
            _locationDropdown = LocationDropdown.Create(new DropdownViewModel()
            {
                DropdownTitle = LanguageService.Localize("ReorderLocationsPage:SelectLocations") + ":",
                IsLabelVisible = false,
                ResultLabelIdle = LanguageService.Localize("ReorderLocationsPage:SelectLocations"),
                ResultLabelPopulated = LanguageService.Localize("ReorderLocationsPage:SelectLocations") + ":"
            });
            _sectorsDropdown = SectorsDropdown.Create(new DropdownViewModel()
            {
                DropdownTitle = LanguageService.Localize("ReorderSectorsPage:SelectSectors") + ":",
                IsLabelVisible = false,
                ResultLabelIdle = LanguageService.Localize("JobSearchCriteriaGroupView:AnySectors"),
                ResultLabelPopulated = LanguageService.Localize("ReorderSectorsPage:SelectSectors") + ":"
            });
            _jobTypesDropdown = JobTypeDropdown.Create(new DropdownViewModel()
            {
                DropdownTitle = LanguageService.Localize("Search:Placeholders:SelectJobTypes") + ":",
                IsLabelVisible = false,
                ResultLabelIdle = LanguageService.Localize("Search:Placeholders:SelectJobTypes"),
                ResultLabelPopulated = LanguageService.Localize("Search:Placeholders:SelectJobTypes") + ":"
            });
            // The contract type and contract time dropdowns set ResultPillsCreationPaused to true;
            // the other three dropdowns leave it unset.
            _contractTypesDropdown = ContractTypeDropdown.Create(new DropdownViewModel()
            {
                DropdownTitle = LanguageService.Localize("SavedSearchInfoPage:ContractType") + ":",
                IsLabelVisible = false,
                ResultLabelIdle = LanguageService.Localize("SavedSearchInfoPage:Any"),
                ResultLabelPopulated = LanguageService.Localize("SavedSearchInfoPage:ContractType") + ":",
                ResultPillsCreationPaused = true
            });
            _contractTimesDropdown = ContractTimeDropdown.Create(new DropdownViewModel()
            {
                DropdownTitle = LanguageService.Localize("SavedSearchInfoPage:ContractTime") + ":",
                IsLabelVisible = false,
                ResultLabelIdle = LanguageService.Localize("SavedSearchInfoPage:Any"),
                ResultLabelPopulated = LanguageService.Localize("SavedSearchInfoPage:ContractTime") + ":",
                ResultPillsCreationPaused = true
            });

            // Each dropdown is loaded here, before its FullItemsList is read by the AddRange calls
            // below.
            _locationDropdown.Load();
            _sectorsDropdown.Load();
            _jobTypesDropdown.Load();
            _contractTypesDropdown.Load();
            _contractTimesDropdown.Load();
            
            // An item is added when any stored location has an equal Id. For example, stored Ids 3
            // and 7 against items 1, 3 and 5 add only item 3. The added items keep the dropdown's
            // order, not the stored search's order.
            _viewModel.SelectedLocations.AddRange(_locationDropdown.FullItemsList
                .Where(location => _savedSearch.Locations.Any(sl => sl.Id.Equals(location.Id))));
            _viewModel.SelectedSectors.AddRange(_sectorsDropdown.FullItemsList
                .Where(sector => _savedSearch.Sectors.Any(sl => sl.Id.Equals(sector.Id))));
            _viewModel.SelectedJobTypes.AddRange(_jobTypesDropdown.FullItemsList
                .Where(jobType => _savedSearch.JobTypes.Any(sl => sl.Id.Equals(jobType.Id))));
            _viewModel.SelectedContractTypes.AddRange(_contractTypesDropdown.FullItemsList
                .Where(contractType => _savedSearch.ContractTypes.Any(sl => sl.Id.Equals(contractType.Id))));
            _viewModel.SelectedContractTimes.AddRange(_contractTimesDropdown.FullItemsList
                .Where(contractTime => _savedSearch.ContractTimes.Any(sl => sl.Id.Equals(contractTime.Id))));

            // Email wins when both flags are set, and None is chosen only when neither is set.
            if (_savedSearch.AlertEmail)
                _viewModel.NotificationDeliveryType = NotificationDeliveryTypes.Email;
            else if (_savedSearch.AlertMobile)
                _viewModel.NotificationDeliveryType = NotificationDeliveryTypes.MobileApp;
            else _viewModel.NotificationDeliveryType = NotificationDeliveryTypes.None;

            // ShowJobTypes becomes true when at least one job type item in the dropdown's list is
            // already marked Selected.
            _viewModel.ShowJobTypes = _jobTypesDropdown._itemsList.Items.Any(jt => jt.Selected);

            // The PropertyChanged handler is attached on the next line, after this layout update
            // and the assignments above, so none of them reach it.
            UpdateJobTypeLayout();
            _viewModel.PropertyChanged += _viewModel_PropertyChanged;
            // The binding context is set last, so the bindings first see a view model that is
            // already fully populated.
            BindingContext = _viewModel;
        }

        /// <summary>
        /// When notifications is null, it falls back to AlertService's default for the alert type;
        /// SaveSearch passes the delivery type name instead. The callback starts the push
        /// subscription prompt only when it gets a non-null alert, and ResponseToSubscriptionAlert
        /// receives the answer.
        /// </summary>
        private void CreateAlert(AlertType alertType, string notifications = null)
        {
            if (notifications == null)
                notifications = AlertService.DefaultNotificationsValueForAlertType(alertType);

            AlertService.CreateAlert(new AlertViewModel
                {
                    Title = LanguageService.Localize("SavedSearchInfoPage:SuccessTitle"),
                    Type = alertType.ToString(),
                    Description = LanguageService.Localize("SearchNotificationPage:SearchUpdatedNotification"),
                    NotificationsType = notifications
                },
                (confirmed, alert) =>
                {
                    if (alert != null)
                    {
                        RequestSubscriptionService.AskToSubscribeToReceiveNotificationPushes(ResponseToSubscriptionAlert);
                    }
                });
        }
        
        /// <summary>
        /// Same pattern as CreateAlert, but with a fixed SearchRemoved type and None as the
        /// notifications value.
        /// </summary>
        private void DeleteAlert()
        {
            AlertService.CreateAlert(new AlertViewModel
                {
                    Title = LanguageService.Localize("SavedSearchInfoPage:SuccessTitle"),
                    Type = AlertType.SearchRemoved.ToString(),
                    Description = LanguageService.Localize("SavedSearchInfoPage:SearchSavedMessageRemoved"),
                    NotificationsType = NotificationDeliveryTypes.None.ToString()
                },
                (confirmed, alert) =>
                {
                    if (alert != null)
                    {
                        RequestSubscriptionService.AskToSubscribeToReceiveNotificationPushes(ResponseToSubscriptionAlert);
                    }
                });
        }

        /// <summary>
        /// The event args are not inspected, so a change to any view model property triggers the
        /// fade on the minus button.
        /// </summary>
        void _viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.MinusButtonWithFadeInOut();
        }

        /// <summary>
        /// When job types are shown, the page switches to the dropdown state and clears both every
        /// item's Selected flag and SelectedJobTypes. Otherwise it adds the items whose Text equals
        /// "Any" exactly; this is a case-sensitive comparison, so "any" would not match.
        /// </summary>
        private void UpdateJobTypeLayout()
        {
            if (_viewModel.ShowJobTypes)
            {
                VisualStateManager.GoToState(_selectJobTypesLayout, "ShowJobTypesDropdownState");
                foreach (var location in _jobTypesDropdown._itemsList.Items)
                {
                    location.Selected = false;
                }
                _viewModel.SelectedJobTypes.Clear();
            }
            else
            {
                VisualStateManager.GoToState(_selectJobTypesLayout, "DontShowJobTypesDropdownState");
                _viewModel.SelectedJobTypes.AddRange(_jobTypesDropdown._itemsList.Items.Where(i => i.Text.Equals("Any")));
            }
        }

        /// <summary>
        /// Records the click and validates the view model, then saves only when there are no
        /// validation errors.
        /// </summary>
        void SaveSearch()
        {
            AnalyticsService.Track(AnalyticsEvents.SavedSearchButtonClicked);

            var validationErrors = _viewModel.ValidationErrors();

            if (validationErrors.Count == 0)
            {
                var savingSearchLoader = new AlertViewModel()
                {
                    Title = LanguageService.Localize("EditSavedSearchPage:SavingLoaderText"),
                    ShowProgressIndicator = true
                };

                Components.Alerts.AlertService.CreateAlert(savingSearchLoader, (confirmed, alert) =>
                {
                    // The delivery type is read before saving, so the result alert reports the
                    // value that was current when the save began.
                    var newNotificationDeliveryType = _viewModel.NotificationDeliveryType;
                        
                    var success = _viewModel.SaveSearch();

                    // The job criteria view is reloaded whether or not the save succeeded.
                    _viewModel.JobCriteriaView.Load();

                    // Clearing the loader, the result alert and navigation are all posted to the
                    // main thread, so they run there regardless of which thread runs this
                    // callback.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        alert.ClearAlert();

                        // On failure, the loader is cleared and the page stays open, and nothing
                        // further is shown from here.
                        if (success)
                        {
                            CreateAlert(AlertType.SearchEdited, newNotificationDeliveryType.ToString());
                            CrossPlatformUtils.NavigateBack();
                        }
                    });
                });
            }
            else
            {
                AnalyticsService.Track(AnalyticsEvents.SavedSearchValidationErrors);

                // This branch runs only when the error count is non-zero, so index 0 exists; only
                // the first error is shown, alongside a sound.
                var alert = new ShortAlert(validationErrors[0]);
                AlertService.CreateAlert(alert);
                AlertService.AlertSound.Play();
            }
        }

        /// <summary>
        /// Deleting skips validation but follows the same loader, main-thread and result-alert
        /// sequence as SaveSearch.
        /// </summary>
        void DeleteSearch()
        {
            var savingSearchLoader = new AlertViewModel()
                {
                    Title = LanguageService.Localize("EditSavedSearchPage:DeletingLoaderText"),
                    ShowProgressIndicator = true
                };

            Components.Alerts.AlertService.CreateAlert(savingSearchLoader, (confirmed, alert) =>
                {
                    var success = _viewModel.DeleteSearch();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        alert.ClearAlert();
                    
                        if (success)
                        {
                            // The removal alert is created before navigating back, and it is shown
                            // only when the delete succeeded.
                            DeleteAlert();
                            CrossPlatformUtils.NavigateBack();
                        }
                    });
                });
        }
    }
}
