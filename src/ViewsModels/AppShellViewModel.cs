/*
 * Backs the app shell: it builds the flyout menu commands, exposes tab visibility from the
 * signed-in user's roles, and provides the header text and the language switch. Every menu command
 * except log-out first closes the flyout. It then either navigates to a tab route or runs a method
 * on the CalculatorViewModel taken from the service container. The user is read from
 * RuntimeStorage on each property get, and no change event is raised for the tab flags or the
 * header. Those values therefore update only when a binding reads them again.
 */
using System.ComponentModel;
using QUAVERIX.Helpers;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// The shell's menu, flyout header and role-based tab flags. Each menu command does what the
    /// calculator page's button under the same text does.
    /// </summary>
    public class AppShellViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public AppShellViewModel()
        {
            // The calculator view model is resolved when the command runs, not when the command is
            // built, so each tap uses the instance the container returns at that moment.
            NavigateToMyProfileCommand = CalculatorCommand(vm => vm.MyProfilAsync());
            NavigateToCustomersCommand = new Command(async () => await GoToTabAsync("Customers"));
            NavigateToTransactionsCommand = new Command(async () => await GoToTabAsync("Transactions"));
            NavigateToCalculateCommand = CalculatorCommand(vm => vm.CalculateAsync());
            NavigateToPreviewReportCommand = CalculatorCommand(vm => vm.ReportAsync());
            NavigateToReportsCommand = CalculatorCommand(vm => vm.MyTodayReportsAsync());
            NavigateToDepositsCommand = CalculatorCommand(vm => vm.TresorerieAsync());
            NavigateToTransfersCommand = CalculatorCommand(vm => vm.TransfertsAsync());
            NavigateToWithdrawalsCommand = CalculatorCommand(vm => vm.WithdrawalsAsync());
            LogOutCommand = new Command(async () => await LogOutAsync());
        }

        public Command NavigateToMyProfileCommand { get; private set; }
        public Command NavigateToCustomersCommand { get; private set; }
        public Command NavigateToTransactionsCommand { get; private set; }
        public Command NavigateToCalculateCommand { get; private set; }
        public Command NavigateToPreviewReportCommand { get; private set; }
        public Command NavigateToReportsCommand { get; private set; }
        public Command NavigateToDepositsCommand { get; private set; }
        public Command NavigateToTransfersCommand { get; private set; }
        public Command NavigateToWithdrawalsCommand { get; private set; }
        public Command LogOutCommand { get; private set; }

        /// <summary>
        /// Read anew on every access, so each property below reflects the current session without
        /// caching.
        /// </summary>
        static Models.Dtos.UserDto? User => RuntimeStorage.Instance().CurrentUser;

        /// <summary>With no user the customers tab stays, since it leads to sign-in.</summary>
        public bool IsCustomerTabVisible => User == null || User.Roles.IsInOperationalRoles() || User.Roles.IsInSupervisorRoles();
        /// <summary>
        /// Unlike the customers tab, this tab is hidden when no one is signed in. It is also hidden
        /// for a user in neither operational nor supervisor roles.
        /// </summary>
        public bool IsTransactionTabVisible => User != null && (User.Roles.IsInOperationalRoles() || User.Roles.IsInSupervisorRoles());
        public bool IsEmployeeTabVisible => User != null && User.Roles.IsInAny(RolesExtensions.StaffRoles);
        public bool IsDataSyncTabVisible => User != null && User.Roles.IsInOperationalRoles();

        public string UserName => User == null ? "" : $"{User.FirstName} {User.LastName}";
        /// <summary>
        /// Null when no environment is set, because CurrentEnv is read with a null-conditional
        /// access.
        /// </summary>
        public string Environnement => RuntimeStorage.Instance().CurrentEnv?.DisplayName;

        public bool IsFrench
        {
            get => App.IsFrench;
            // The guard stops a same-value set from reapplying the language and raising events.
            // LanguageLabel is raised as well because its text depends on IsFrench.
            set
            {
                if (value != App.IsFrench)
                {
                    App.SetLanguage(value);
                    OnPropertyChanged(nameof(IsFrench));
                    OnPropertyChanged(nameof(LanguageLabel));
                }
            }
        }

        public string LanguageLabel => IsFrench ? "Français" : "English";

        /// <summary>
        /// Closes the flyout, then resolves CalculatorViewModel from the container at run time and
        /// awaits the chosen method on it.
        /// </summary>
        static Command CalculatorCommand(Func<CalculatorViewModel, Task> action) => new Command(async () =>
        {
            Shell.Current.FlyoutIsPresented = false;
            await action(ServiceHelper.GetService<CalculatorViewModel>());
        });

        static async Task GoToTabAsync(string tab)
        {
            Shell.Current.FlyoutIsPresented = false;
            // The leading // makes an absolute Shell route, which replaces the navigation stack.
            // For example, "Customers" becomes //tabbar/Customers.
            await Shell.Current.GoToAsync($"//tabbar/{tab}");
        }

        /// <summary>Ends the session in memory and in the saved preferences, then back to sign-in.</summary>
        public async Task LogOutAsync()
        {
            // Clears the in-memory auth data first and the saved preferences second, so a restart
            // cannot restore the session. The shell reset rebuilds UI, so it is run on the main
            // thread.
            RuntimeStorage.Instance().ClearAuthResponse();
            PreferencesServiceHelper.ClearPreferenceData();
            await MainThread.InvokeOnMainThreadAsync(App.ResetShell);
        }
    }
}
