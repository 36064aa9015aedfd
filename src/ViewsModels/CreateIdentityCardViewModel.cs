/*
 * Collects the details for a new identity card for a client or an employee and sends them to the
 * card service. A caller first awaits BindClientDataAsync or BindEmployeeDataAsync. That call
 * records the subject's id, type and gender flags, loads the sorted country list, and only then
 * builds CreateCommand, so the command is null until a bind call finishes. When the command runs,
 * it combines the bound person's contact and name fields with the current CardNo, dates and
 * selected country. It passes them to CreateIdentityCard, which validates them, submits them and
 * shows the result in an alert. IsBusy is true while each country load or card creation is in
 * progress.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    public class CreateIdentityCardViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly DirectoryService _directoryService;
        private readonly IdentityCardService _identityCardService;
        /// <summary>
        /// These three fields have plain setters that raise no change event; the command reads
        /// their current values each time it runs.
        /// </summary>
        public string CardNo { get; set; }
        public DateTime IssuedOn { get; set; }
        public DateTime ExpireOn { get; set; }
        public Guid SubjectId { get; private set; }
        public string SubjectType { get; private set; }
        public Guid CountryId { get; set; }
        /// <summary>
        /// Assigned only by the two bind methods, each of which replaces any command built earlier.
        /// </summary>
        public Command CreateCommand { get; private set; }

        private DirectoryItemDto _selectedCountry;
        private bool isBusy;
        private bool _isMale;
        private bool _isFemale;

        public ObservableCollection<DirectoryItemDto> Countries { get; set; }

        public DirectoryItemDto SelectedCountry
        {
            get { return _selectedCountry; }
            set
            {
                // A change event fires only when a different item is assigned.
                if (_selectedCountry != value)
                {
                    _selectedCountry = value;
                    OnPropertyChanged(nameof(SelectedCountry));
                }
            }
        }
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    // The call passes no name, and the parameter has no caller-name attribute, so
                    // the event carries a null property name.
                    OnPropertyChanged();
                }
            }
        }
        public bool IsMale
        {
            get => _isMale;
            set
            {
                // Unlike SelectedCountry, these setters raise the event on every assignment, even
                // when the value is unchanged.
                _isMale = value;
                OnPropertyChanged(nameof(IsMale));
            }
        }

        public bool IsFemale
        {
            get => _isFemale;
            set
            {
                _isFemale = value;
                OnPropertyChanged(nameof(IsFemale));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Chains to the two-service constructor, resolving both services from ServiceHelper.
        /// </summary>
        public CreateIdentityCardViewModel()
            : this(ServiceHelper.GetService<DirectoryService>(), ServiceHelper.GetService<IdentityCardService>())
        {

        }

        // Constructor used for DI
        public CreateIdentityCardViewModel(DirectoryService directoryService, IdentityCardService cardService)
        {
            _directoryService = directoryService;
            _identityCardService = cardService;
        }
        public async Task BindClientDataAsync(ClientDto client)
        {
            SubjectId = client.Id;
            SubjectType = "Client";
            IsMale = client.Gender == Gender.Male;
            IsFemale = client.Gender == Gender.Female;
            await GetCountriesAsync();

            // The lambda captures the client object, but it reads CardNo, the dates and
            // SelectedCountry only when it runs, so edits made after binding are sent. A null
            // selection becomes Guid.Empty, which validation rejects.
            CreateCommand = new(async () =>
            {
                await CreateIdentityCard(client.Email, client.Phone, client.FirstName, client.LastName, client.Dob, CardNo, IssuedOn, ExpireOn, SubjectType, SubjectId, SelectedCountry?.Id ?? Guid.Empty);
            });
        }
        public async Task BindEmployeeDataAsync(EmployeeDto employee)
        {
            SubjectId = employee.Id;
            SubjectType = "Employee";
            IsMale = employee.Gender == Gender.Male;
            IsFemale = employee.Gender == Gender.Female;
            await GetCountriesAsync();

            CreateCommand = new(async () =>
            {
                await CreateIdentityCard(employee.Email, employee.Phone, employee.FirstName, employee.LastName, employee.Dob, CardNo, IssuedOn, ExpireOn, SubjectType, SubjectId, SelectedCountry?.Id ?? Guid.Empty);
            });
        }
        public async Task GetCountriesAsync()
        {
            IsBusy = true;

            try
            {
                // The selection is searched in the unsorted list, but it holds the same items as
                // Countries, so the chosen item is one the list shows.
                var countries = await RuntimeStorage.Instance().GetCountries();
                Countries = new ObservableCollection<DirectoryItemDto>(countries.OrderBy(x => x.DisplayName));
                var selectedCountryId = RuntimeStorage.Instance().CurrentUser.CountryId;
                // The current user's country is the default; if no entry has that id,
                // SelectedCountry becomes null.
                SelectedCountry = countries.FirstOrDefault(x => x.Id == selectedCountryId);
            }
            catch (Exception ex)
            {
                // A failure leaves Countries as it was before and shows the message instead of
                // rethrowing.
                await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
            }
            finally
            {
                IsBusy = false;
            }
        }
        public async Task CreateIdentityCard(string email, string phone, string firstname, string lastname, DateTime? dob, string cardno, DateTime issuedon, DateTime expireon, string subjecttype, Guid subjectid, Guid countryid)
        {
            IsBusy = true;

            try
            {
                // Every text field must contain non-whitespace, dob must be present, and both ids
                // must be non-empty. For example, with no country chosen, countryid is Guid.Empty
                // and the user sees the "identitycardex" alert. The issue and expiry dates are not
                // checked.
                if (string.IsNullOrWhiteSpace(email) ||
                    string.IsNullOrWhiteSpace(phone) ||
                    string.IsNullOrWhiteSpace(firstname) ||
                    string.IsNullOrWhiteSpace(lastname) ||
                    !dob.HasValue ||
                    string.IsNullOrWhiteSpace(cardno) ||
                    string.IsNullOrWhiteSpace(subjecttype) ||
                    subjectid == Guid.Empty ||
                    countryid == Guid.Empty)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), TranslateService.Translate("identitycardex"));
                    return;
                }

                var cardData = new CreateIdentificationCardModel
                {
                    Email = email,
                    Phone = phone,
                    FirstName = firstname,
                    LastName = lastname,
                    Dob = dob,
                    CardNo = cardno,
                    IssuedOn = issuedon,
                    ExpireOn = expireon,
                    SubjectId = subjectid,
                    SubjectType = subjecttype,
                    CountryId = countryid,
                    Gender = IsMale ? Gender.Male : Gender.Female,
                };

                var response = await _identityCardService.CreateCardAsync(cardData);

                // Success requires both the flag and a non-null payload; otherwise the service's
                // error text is shown, or an empty string when there is none.
                if (response.Success && response.ResponseData != null)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("cardcreation"), TranslateService.Translate("success"));
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("cardcreation"), response.Error ?? "");
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from validation, the alerts and the service call alike;
                // IsBusy is still reset in finally.
                await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
