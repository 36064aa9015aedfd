/*
 * Builds the app's Shell: it registers navigation routes for the signed-in user, binds the view
 * model and publishes tab-visibility flags as application resources. The constructor runs these
 * steps in a fixed order: XAML is loaded first, then routes are registered from the user held in
 * RuntimeStorage, then the binding context is set, and finally the view model's visibility flags
 * are copied into Application.Current.Resources.
 */
using QUAVERIX.Services;
using QUAVERIX.ViewsModels;
using QUAVERIX.Views;

namespace QUAVERIX
{
    public partial class AppShell : Shell
    {
        AppShellViewModel _vm;
        public AppShell(AppShellViewModel vm)
        {
            _vm = vm;
            InitializeComponent();
            RegisterRoutes();
            BindingContext = _vm;
            SetPolicies();
        }
        /// <summary>
        /// The flags are copied as they are when this runs, so a later change on the view model
        /// shows up in the resources only if this method is called again.
        /// </summary>
        public void SetPolicies()
        {
            
            Application.Current.Resources["IsEmployeeTabVisible"] = _vm.IsEmployeeTabVisible;
            Application.Current.Resources["IsCustomerTabVisible"] = _vm.IsCustomerTabVisible;
            Application.Current.Resources["IsTransactionTabVisible"] = _vm.IsTransactionTabVisible;
            Application.Current.Resources["IsDataSyncTabVisible"] = _vm.IsDataSyncTabVisible;
        }
        void  RegisterRoutes()
        {
            // With no current user, no routes are registered at all, so route-based navigation has
            // nothing to resolve.
            var user = RuntimeStorage.Instance().CurrentUser;
            if(user != null)
            {
                // Both branches end in SharedRoutes, so either role check registers the same set
                // of routes.
                if (user.Roles.Any(x => x.Role.Code == "organization_operator_manager" || x.Role.Code == "organization_bgo_manager"))
                {
                    OperatorRoutes();
                }
                else
                {
                    ManagerRoutes();
                }
            }
        }
        void ManagerRoutes()
        {
            SharedRoutes();
        }
        void OperatorRoutes()
        {
            SharedRoutes();
        }

        /// <summary>
        /// Navigation goes by the string key, which can differ from the page type: "CollectPage"
        /// opens CashCollectPage and "CustomerDetailPage" opens ClientDetailPage.
        /// </summary>
        void SharedRoutes()
        {
            Routing.RegisterRoute("DataSyncPage", typeof(DataSyncPage));
            Routing.RegisterRoute("LoginPage", typeof(LoginPage));
            Routing.RegisterRoute("CreateCustomerPage", typeof(CreateCustomerPage));
            Routing.RegisterRoute("CustomersListPage", typeof(CustomersListPage));
            Routing.RegisterRoute("GenerateTokenPage", typeof(GenerateTokenPage));
            Routing.RegisterRoute("CalculatorPage", typeof(Views.CalculatorPage));
            Routing.RegisterRoute("ReportPage", typeof(ReportPage));
            Routing.RegisterRoute("TransactionsPage", typeof(Views.TransactionsPage));
            Routing.RegisterRoute("EmployeeListPage", typeof(EmployeeListPage));
            Routing.RegisterRoute("CreateEmployeePage", typeof(CreateEmployeePage));
            Routing.RegisterRoute("CollectPage", typeof(CashCollectPage));
            Routing.RegisterRoute("CustomerDetailPage", typeof(ClientDetailPage));
            Routing.RegisterRoute("MyTodayReportsPage", typeof(MyTodayReportsPage));
            Routing.RegisterRoute("TresoreriePage", typeof(TresoreriePage));
            Routing.RegisterRoute("TransfertListPage", typeof(TransfertListPage));
            Routing.RegisterRoute("WithdrawalsListPage", typeof(WithdrawalsListPage));

        }
    }
}
