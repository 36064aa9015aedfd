/*
 * Holds one lazily created, process-wide store for the session (user and token), the app
 * configuration and lookup metadata. The constructor seeds the user and token from preferences.
 * SetAuthResponse and ClearAuthResponse change them in memory only. Metadata comes from
 * SetMetaData or, on the first lookup call, from ISqlLiteSyncMetaDataService. Each lookup filters
 * by kind and sorts by DisplayName.
 */
using QUAVERIX.Models.Dtos;
using QUAVERIX.Utilities;
using System.Threading.Tasks;
using System.Linq;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using System.Collections.Generic;
using System;
namespace QUAVERIX;
public class RuntimeStorage
{
    #region Properties
    private static RuntimeStorage? _instance;
    private string _jwtToken = "";
    private UserDto? _currentUser = null;
    private LookupDetailsDto[]? _systemRoles = null!;
    private DirectoryItemDto[]? _directoryItems = null!;
    public IEnumerable<ClientDto>? Clients { get; set; }
    private ClientDto[]? _clients = null!;
    /// <summary>
    /// Private, so this runs once, on the first Instance() call. Null preference data leaves the
    /// user null.
    /// </summary>
    private RuntimeStorage()
    {
        CurrentPreferences = PreferencesServiceHelper.GetPreferenceData();
        _currentUser = CurrentPreferences?.CurrentUser;
        _jwtToken = PreferencesServiceHelper.GetToken();
    }

    public void SetMetaData(MetaDataDto meta)
    {
        _directoryItems = meta.DirectoryItems;
        _systemRoles = meta.Roles;
    }

    public static RuntimeStorage Instance()
    {
        return _instance ??= new RuntimeStorage();
    }

    public UserDto? CurrentUser
    {
        get { return _currentUser; }
    }

    /// <summary>The session as the sign-in response gave it: the user and, in Message, the token.</summary>
    public ApiResponse<UserDto>? AuthResponse =>
        _currentUser == null ? null : new ApiResponse<UserDto> { Success = true, ResponseData = _currentUser, Message = _jwtToken };

    /// <summary>
    /// Message carries the token, which JwtToken and AuthResponse later return.
    /// </summary>
    public void SetAuthResponse(ApiResponse<UserDto> data)
    {
        _currentUser = data.ResponseData;
        _jwtToken = data.Message;
    }

    public void ClearAuthResponse()
    {
        _currentUser = null;
        _jwtToken = "";
    }

    /// <summary>
    /// Turns true once both arrays are set by SetMetaData or the lazy load.
    /// </summary>
    public bool HaveMetaData => _directoryItems != null && _systemRoles != null;

    public LookupDetailsDto[] SystemRoles
    {
        // Returns null until metadata is set, because reading it does not start the lazy load.
        get { return _systemRoles!; }
        set { _systemRoles = value; }
    }

    public Configuration CurrentConfiguration { get; set; }
    public Env CurrentEnv { get; set; }
    public PreferenceData? CurrentPreferences { get; set; }
    private async Task InitMetaDataAsync()
    {
        // Only directory items are checked, so roles set through SystemRoles alone do not prevent
        // a load, and a load overwrites both.
        if (_directoryItems == null)
        {
            // Resolved through ServiceHelper, so ServiceHelper.Initialize must already have run.
            var liteMetaDataService = ServiceHelper.GetService<ISqlLiteSyncMetaDataService>()!;
            var metadata = await liteMetaDataService.LoadMetaDataAsync();

            _directoryItems = metadata.DirectoryItems;
            _systemRoles = metadata.Roles;
        }
    }

    public async Task<IEnumerable<DirectoryItemDto>> GetCountries()
    {
        await InitMetaDataAsync();
        // A Kind string must exactly equal the enum member name, for example "Country". ToList
        // gives callers a separate list.
        return _directoryItems!.Where(x => x.Kind == nameof(DirectoryItemKinds.Country))
               .OrderBy(x => x.DisplayName).ToList();
    }

    public async Task<IEnumerable<DirectoryItemDto>> GetCurrencies()
    {
        await InitMetaDataAsync();
        return _directoryItems!.Where(x => x.Kind == nameof(DirectoryItemKinds.Currency)).OrderBy(x => x.DisplayName).ToList();
    }

    public async Task<IEnumerable<DirectoryItemDto>> GetBusinessTypes()
    {
        await InitMetaDataAsync();
        return _directoryItems!.Where(x => x.Kind == nameof(DirectoryItemKinds.BusinessType)).OrderBy(x => x.DisplayName).ToList();
    }

    public string JwtToken => _jwtToken;
    #endregion

}
