/*
 * Signs a user in. LoginAsync checks that both fields are filled, then calls the authentication
 * service and stores the response in RuntimeStorage. It saves that response with the JWT to
 * preferences, then fetches metadata from the directory service. On success it keeps the metadata
 * in RuntimeStorage and in the ISqlLiteSyncMetaDataService store, before rebuilding the shell on
 * the main thread. Init copies the current environment from RuntimeStorage into SelectedEnv. After
 * validation passes, IsBusy stays set for the whole request and is cleared in the finally block on
 * every path.
 */
using System.ComponentModel;
using BELDAVO.ClientLib.Shared.Services;
using QUAVERIX.Helpers;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Services;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// Sign-in: keeps the user and token, saves them, loads the metadata and builds the shell for
    /// the user.
    /// </summary>
    public class LoginViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly ICoreApiAuthentificationService _authService;
        private readonly IDirectoryService _directoryService;

        public LoginViewModel(ICoreApiAuthentificationService authService, IDirectoryService directoryService)
        {
            _authService = authService;
            _directoryService = directoryService;
            LoginCommand = new Command(async () => await LoginAsync());
            InitCommand = new Command(Init);
        }

        public LoginViewModel() : this(ServiceHelper.GetService<ICoreApiAuthentificationService>(), ServiceHelper.GetService<IDirectoryService>())
        {
        }

        public string Login { get; set; }
        public string Password { get; set; }
        public Command LoginCommand { get; private set; }
        public Command InitCommand { get; private set; }

        private Env _selectedEnv;
        public Env SelectedEnv
        {
            get => _selectedEnv;
            set { _selectedEnv = value; OnPropertyChanged(nameof(SelectedEnv)); }
        }

        /// <summary>
        /// Read from the assembly's version; null if the assembly has none.
        /// </summary>
        public string Version => typeof(LoginViewModel).Assembly.GetName().Version?.ToString();

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        private void Init()
        {
            SelectedEnv = RuntimeStorage.Instance().CurrentEnv;
        }

        public async Task LoginAsync()
        {
            // Whitespace-only input counts as empty, so no request is made and IsBusy is never
            // set.
            if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(Password))
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("connection"), TranslateService.Translate("identitycardex"));
                return;
            }

            IsBusy = true;
            try
            {
                // Only the login is trimmed; the password is sent as typed, so any leading or
                // trailing spaces in it are kept.
                var response = await _authService.Login(new AuthModel { Login = Login.Trim(), Password = Password });
                if (!response.Success || response.ResponseData == null)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("connection"), response.Error ?? TranslateService.Translate("loginerror"));
                    // Returning here still runs the finally block, so IsBusy is cleared.
                    return;
                }

                var storage = RuntimeStorage.Instance();
                // The token passed to SavePreferenceData below is read from this same storage
                // after this call.
                storage.SetAuthResponse(response);
                // The saved session is given an expiry one day after sign-in and records the
                // environment current at that moment.
                PreferencesServiceHelper.SavePreferenceData(new PreferenceData
                {
                    CurrentUser = response.ResponseData,
                    LoggedOn = DateTime.Now,
                    ExpiresOn = DateTime.Now.AddDays(1),
                    CurrentEnv = storage.CurrentEnv,
                }, storage.JwtToken);

                // A failed metadata fetch is not reported: sign-in still completes, and storage
                // keeps whatever metadata it already held.
                var meta = await _directoryService.GetMetaDataAsync();
                if (meta.Success && meta.ResponseData != null)
                {
                    storage.SetMetaData(meta.ResponseData);
                    await ServiceHelper.GetService<ISqlLiteSyncMetaDataService>().SaveMetaDataAsync(meta.ResponseData);
                }

                // Cleared only after a successful sign-in; on a failed attempt the typed password
                // stays for a retry.
                Password = "";
                // ResetShell rebuilds the UI, so it is marshalled onto the main thread.
                await MainThread.InvokeOnMainThreadAsync(App.ResetShell);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
