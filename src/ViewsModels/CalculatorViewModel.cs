/*
 * Backs a home screen of commands. Most of them resolve a page or view model from the service
 * container and push it onto the Shell navigation stack. One command asks CashCollectService for
 * the balance and shows it in an alert, and another hands logout to AppShellViewModel.
 * IsAuthorized is a text flag, "True" or "False", that Authorized sets from the current user's
 * role codes held in RuntimeStorage. The constructors leave it at "False" until Authorized is
 * called.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Services;
using QUAVERIX.Views;
using Microsoft.Maui.Devices;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    public class CalculatorViewModel : BaseViewModel, INotifyPropertyChanged

    {
        private readonly CashCollectService _cashCollectService;
        /// <summary>
        /// Held as text rather than a bool; the public setter compares strings and raises
        /// IsAuthorized only on a change.
        /// </summary>
        private string _isAuthorized { get; set; } = "False";      
       

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Commands
        public Command ReportCommand { get; private set; }
        public Command CalculateCommand { get; private set; }
        public Microsoft.Maui.Controls.Command TreasuryCommand { get; private set; }
        public Microsoft.Maui.Controls.Command TransferCommand { get; private set; }
        public Microsoft.Maui.Controls.Command ReportsCommand { get; private set; }
        public Microsoft.Maui.Controls.Command MyProfilCommand { get; private set; }
        public Microsoft.Maui.Controls.Command WithdrawalsCommand { get; private set; }
        public Microsoft.Maui.Controls.Command LogoutCommand { get; private set; }
        #endregion

        public string IsAuthorized
        {
            get
            {
                return _isAuthorized;
            }
            set
            {
                if(_isAuthorized != value)
                {
                    _isAuthorized = value;
                    OnPropertyChanged("IsAuthorized");
                }
            }
        }

        /// <summary>
        /// All commands except LogoutCommand wrap an async method in a lambda; only CalculateAsync
        /// catches exceptions itself.
        /// </summary>
        public CalculatorViewModel(CashCollectService service)
        {
            _cashCollectService = service;
            ReportCommand = new Command(async () => { await ReportAsync(); });
            ReportsCommand=new Command(async()=> { await MyTodayReportsAsync(); });
            CalculateCommand = new Command(async () => { await CalculateAsync(); });
            TreasuryCommand=new Command(async () => { await TresorerieAsync(); });
            TransferCommand=new Command(async () => { await TransfertsAsync(); });
            MyProfilCommand=new Command(async () => { await MyProfilAsync(); });
            WithdrawalsCommand=new Command(async () => { await WithdrawalsAsync(); });
            LogoutCommand = new Command(Logout);
        }

        public CalculatorViewModel():this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        /// <summary>
        /// Iterates RuntimeStorage.Instance().CurrentUser.Roles with no null check, so a current
        /// user with roles must already be stored.
        /// </summary>
        public void Authorized()
        {
            List<string> roles = [];
            foreach (var role in RuntimeStorage.Instance().CurrentUser.Roles)
            {
                roles.Add(role.Role.Code);
            }
            // Authorized unless the user's only role is organization_operator or organization_bgo.
            if(!roles.Contains("organization_operator") && !roles.Contains("organization_bgo") || roles.Count>=2)
            {
                // Worked cases: the codes [organization_operator] leave the flag at "False";
                // [organization_operator, organization_bgo] has two entries and sets "True"; an
                // empty list contains neither code and sets "True". Nothing here sets the flag
                // back to "False", so a later call for a more limited user keeps "True".
                IsAuthorized = "True";
            }
        }

        public async Task ReportAsync()
        {           
            // ClearReport runs on the container's PreviewReportViewModel, and a new ReportPage is
            // built around that same instance before it is pushed.
            ReportPage reportPage = ServiceHelper.GetService<ReportPage>();
            var vm=ServiceHelper.GetService<PreviewReportViewModel>();            
                vm.ClearReport();
                await Shell.Current.Navigation.PushAsync(new ReportPage(vm));  
           
        }
        public async Task MyProfilAsync()
        {
            // The page comes straight from the container and is pushed as resolved;
            // WithdrawalsAsync does the same.
            EmployeeDetailsPage myProfilPage = ServiceHelper.GetService<EmployeeDetailsPage>();
            await Shell.Current.Navigation.PushAsync(myProfilPage);
        }
        public async Task WithdrawalsAsync()
        {
            WithdrawalsListPage withdrawalsListPage = ServiceHelper.GetService<WithdrawalsListPage>();
            await Shell.Current.Navigation.PushAsync(withdrawalsListPage);
        }
        public async Task TresorerieAsync()
        {
            // Here only the view model is resolved and the page is built around it;
            // TransfertsAsync and MyTodayReportsAsync follow the same pattern.
            var model = ServiceHelper.GetService<TresorerieViewModel>();
            TresoreriePage tresoreriePage = new(model);
            await Shell.Current.Navigation.PushAsync(tresoreriePage);
        }

        public async Task TransfertsAsync()
        {
            var model = ServiceHelper.GetService<TransfertListViewModel>();
            TransfertListPage transfertListPage = new(model);
            await Shell.Current.Navigation.PushAsync(transfertListPage);
        }
        public async Task MyTodayReportsAsync()
        {
            var model = ServiceHelper.GetService<MyTodayReportsViewModel>();
            MyTodayReportsPage page = new(model);
            await Shell.Current.Navigation.PushAsync(page);
        }
        public async Task CalculateAsync()
        {

            try
            {
                // The result carries Success, ResponseData and Error; a thrown exception goes to
                // the catch below instead.
                var result = await _cashCollectService.Calculate();
                if (result.Success)
                {
                    var balance = result.ResponseData;
                    // The balance is shown with a fixed "Solde" label; a failure shows the error
                    // text alone.
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("balance"), $"Solde : {balance}");
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("balance"), result.Error ?? "");
                }                
            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and shown to the user.
                await Console.Out.WriteLineAsync(ex.Message);
                await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
            }
        }
        public void Logout()
        {
           // Logout is delegated: the shell view model's LogOutCommand runs with this view model
           // as its parameter.
           var vm= ServiceHelper.GetService<AppShellViewModel>();
            vm.LogOutCommand.Execute(this);
        
        }

    }
}
