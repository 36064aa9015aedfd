/*
 * Backs an employee-creation form. GetCountriesAndRolesAsync fills the country and role pickers
 * from RuntimeStorage and the current user. CreateEmployeeAsync checks the email and phone, copies
 * the form fields into a CreateEmployeeModel and sends it to EmployeeService. Both run through
 * commands built in the constructor, raise IsBusy while they run and turn any exception into an
 * alert. The roles a user may assign come from a fixed table that maps each of the user's role
 * codes to the codes it may grant; these are merged and matched against the system roles. Creation
 * reads SelectedCountry and SelectedRole, so the load has to run first.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels;

public class CreateEmployeeViewModel : BaseDirectoryViewModel, INotifyPropertyChanged
{
    private readonly DirectoryService _directoryService;
    private readonly EmployeeService _employeeService;
    /// <summary>
    /// One instance is reused for every create call, so each call overwrites the field values left
    /// by the previous one before sending it.
    /// </summary>
    public CreateEmployeeModel model;
    private DirectoryItemDto _selectedCountry;
    private LookupDetailsDto _selectedRole;
    private ObservableCollection<LookupDetailsDto> _roles;
    private bool isBusy;
    private bool _isMale;
    private bool _isFemale;

    /// <summary>
    /// Defaults to twenty years before the local time at construction, while HiredOn is fixed to
    /// the UTC time at construction and never changes afterwards.
    /// </summary>
    public DateTime Dob { get; set; } = DateTime.Now.AddYears(-20);
    public DateTime HiredOn { get; } = DateTime.UtcNow;

    public CreateEmployeeViewModel(EmployeeService employeeService, DirectoryService directoryService) : base(directoryService)
    {
        _employeeService = employeeService;
        _directoryService = directoryService;
        model = new CreateEmployeeModel();
        CreateCommand = new Command(async _ => await CreateEmployeeAsync());
        LoadCountryCommand = new Command(async _ => await GetCountriesAndRolesAsync());
    }

    /// <summary>
    /// Resolves both services from ServiceHelper and chains to the main constructor.
    /// </summary>
    public CreateEmployeeViewModel() : this(ServiceHelper.GetService<EmployeeService>(), ServiceHelper.GetService<DirectoryService>())
    {

    }

    //command
    public Command CreateCommand { get; private set; }

    public Command LoadCountryCommand { get; private set; }

    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string UserPassword { get; set; }
    public string Address { get; set; }



    //countries
    public ObservableCollection<DirectoryItemDto> Countries { get; private set; }

    public DirectoryItemDto SelectedCountry
    {
        get { return _selectedCountry; }
        set
        {
            _selectedCountry = value;
            OnPropertyChanged(nameof(SelectedCountry));
        }
    }
    public LookupDetailsDto SelectedRole
    {
        get { return _selectedRole; }
        set
        {
            _selectedRole = value;
            OnPropertyChanged(nameof(SelectedRole));
        }
    }
    public ObservableCollection<LookupDetailsDto> Roles
    {
        get { return _roles; }
        private set
        {
        }
    }


    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool IsBusy
    {
        get
        {
            return isBusy;
        }

        set
        {
            // Only a real change raises PropertyChanged, so assigning the same value again sends
            // no second notification.
            if (isBusy != value)
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
    }

    /// <summary>
    /// IsMale and IsFemale are independent flags, and CreateEmployeeAsync reads only IsMale, so any
    /// state other than IsMale being true is sent as Female.
    /// </summary>
    public bool IsMale
    {
        get { return _isMale; }
        set
        {
            _isMale = value;
            OnPropertyChanged(nameof(IsMale));
        }
    }

    public bool IsFemale
    {
        get { return _isFemale; }
        set
        {
            _isFemale = value;
            OnPropertyChanged(nameof(IsFemale));
        }
    }

    public async Task GetCountriesAndRolesAsync()
    {
        IsBusy = true;
        try
        {
            RuntimeStorage rts = RuntimeStorage.Instance();
            var countries = await rts.GetCountries();
            var user = rts.CurrentUser;
            Countries = new ObservableCollection<DirectoryItemDto>(countries.OrderBy(c => c.DisplayName));
            // Announced before the selection: a picker given new items clears its selection.
            OnPropertyChanged(nameof(Countries));
            // If the user's CountryId matches no country, the selection becomes null.
            var selectedCountryId = user.CountryId;
            SelectedCountry = countries.FirstOrDefault(x => x.Id == selectedCountryId);
            //roles
            var systemRoles = rts.SystemRoles;
            var userRoles = user.Roles.Select(x => x.Role.Code).ToArray();
            var allowedCodes = new List<string>();
            // Merges the allowed codes of every role the user holds and skips codes already added.
            // For example, organization_branch_manager followed by organization_office_admin gives
            // office_admin, client and bgo, and the second role adds nothing because bgo is
            // already present.
            foreach (var item in userRoles)
            {
                var roles = GetAllowedRoles(item).Where(x => !allowedCodes.Contains(x));
                allowedCodes.AddRange(roles);
            }

            // System roles are matched by their Description against the allowed codes and keep the
            // system-role order, so the first allowed system role becomes the default selection
            // below.
            var assignableRoles = systemRoles.Where(x => allowedCodes.Contains(x.Description)).ToList();
            ObservableCollection<LookupDetailsDto> collection = new ObservableCollection<LookupDetailsDto>();
            foreach (var item in assignableRoles)
            {
                collection.Add(item);
            }
            // The fields are set directly and both are announced, the selection after the list; the
            // first role becomes the selection.
            _roles = collection;
            _selectedRole = _roles.FirstOrDefault();
            OnPropertyChanged(nameof(Roles));
            OnPropertyChanged(nameof(SelectedRole));
        }
        catch (Exception ex)
        {
            // Any failure during loading, including a null current user, ends here as an alert and
            // leaves the earlier assignments in place.
            await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }

    public bool IsValidEmail(string email)
    {
        string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
        return Regex.IsMatch(email, pattern);
    }

    public bool IsValidPhoneNumber(string phoneNumber)
    {
        // Accepts exactly nine digits, made of one of four fixed two-digit prefixes followed by
        // seven digits. Spaces, a plus sign or separators make it fail.
        string pattern = @"^(67|65|69|62)\d{7}$";
        return Regex.IsMatch(phoneNumber, pattern);
    }

    public async Task CreateEmployeeAsync()
    {
        IsBusy = true;
        try
        {
            // If either check fails, the registrationex message is shown and nothing is sent.
            if (IsValidEmail(Email) && IsValidPhoneNumber(Phone))
            {
                model.FirstName = FirstName;
                model.LastName = LastName;
                model.Phone = Phone;
                model.Email = Email;
                model.Address = Address;
                model.Dob = Dob;
                model.HiredOn = HiredOn;
                model.UserPassword = UserPassword;
                // A null SelectedCountry or SelectedRole throws here and ends in the generic
                // exception alert, so the load command must have run and produced at least one
                // role.
                model.CountryId = SelectedCountry.Id;
                model.Gender = IsMale ? Gender.Male : Gender.Female;
                // Only the single selected role is sent, as its Description, which is the same
                // value used for matching when the roles were loaded.
                model.Roles = new[] { SelectedRole.Description };

                var response = await _employeeService.CreateEmployee(model);
                if (response.Success)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("registration"), TranslateService.Translate("success"));
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("registration"), response.Error ?? "");
                }
            }
            else
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("registration"), TranslateService.Translate("registrationex"));
            }
        }
        catch (Exception ex)
        {
            await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Returns the role codes that one role code may assign. A code missing from the table, or
    /// null, gives an empty array, so a user with only such roles gets no assignable roles.
    /// </summary>
    private string[] GetAllowedRoles(string singleRoleCode)
    {
        // The table is rebuilt on every call. Only bca_admin lists its own code, and every other
        // entry lists only other codes.
        var userHierarchyWithAllowedRoles = new Dictionary<string, string[]>
            {
                { "bca_admin", new [] {"organization_admin","bca_admin"} },
                { "organization_admin", new [] {
                    "organization_office_admin",
                    "organization_client",
                    "organization_bgo",
                    "organization_branch_manager"}},
                { "organization_branch_manager", new [] {
                    "organization_office_admin",
                    "organization_client",
                    "organization_bgo",
                }},
                { "organization_office_admin", new [] {
                    "organization_bgo",
                }},
                { "organization_operator_manager", new [] {
                    "organization_bgo",
                }},
                { "organization_manager",new [] {
                    "organization_branch_manager",
                    "organization_client",
                    "organization_office_admin",
                    "organization_admin",
                    "organization_bgo",
                    "organization_accountant",
                    "organization_hr_manager",
                }},{ "organization_executive_manager",new [] {
                    "organization_branch_manager",
                    "organization_client",
                    "organization_office_admin",
                    "organization_admin",
                    "organization_bgo",
                    "organization_accountant",
                    "organization_hr_manager",
                }},
                { "organization_bgo", new [] {
                    "organization_client",
                }},
            };
        return singleRoleCode != null && userHierarchyWithAllowedRoles.TryGetValue(singleRoleCode, out var matchingValue) ? matchingValue : Array.Empty<string>();
    }
}
