/*
 * Holds the dashboard filter state and fetches the transaction report for the dashboard page. The
 * constructor localizes the period and grouping labels. The page calls LoadFilters once it has
 * loaded, which fills the client, employee, branch and account pickers. ProcessTransactions,
 * exposed by the toolkit as a generated command, turns the current selections into one request and
 * replaces Report with the server's data. The setters of SelectedPeriod and SelectedChartType also
 * switch the date pickers and the two chart views on or off.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Input;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Helpers;
using QUAVERIX.Resources.Langues;
using QUAVERIX.Services;
using PeriodType = QUAVERIX.Models.DataModels.DashboardPeriod;
using GroupByType = QUAVERIX.Models.DataModels.DashboardGroupBy;
namespace QUAVERIX.ViewsModels;


public partial class DashboardViewModel : BaseViewModel, INotifyPropertyChanged
{
    /// <summary>
    /// Used for both the filter lists and the report request.
    /// </summary>
    readonly IDashboardService api;

    #region Constructor

    public DashboardViewModel(IDashboardService service)
    {
        api = service;
        // The collection initializers have already run, so both lists exist; this replaces each
        // label, which starts as the enum name, with its resource text.
        PeriodOrGroupByLocalizer.Initialize(Periods, GroupByItems);
    }

    /// <summary>
    /// Resolves the dashboard service from ServiceHelper and chains to the main constructor.
    /// </summary>
    public DashboardViewModel() : this(ServiceHelper.GetService<IDashboardService>())
    {
    }
    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Raises the change notification on every assignment, even when the value is unchanged.
    /// CallerMemberName supplies the calling property's name.
    /// </summary>
    void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        field = value;
        OnPropertyChanged(propertyName);
    }

    bool isBusy;
    public bool IsBusy { get => isBusy; set => Set(ref isBusy, value); }

    /// <summary>
    /// One entry per enum value, created in declaration order.
    /// </summary>
    public ObservableCollection<CustomKeyValuePair<PeriodType, string>> Periods { get; } =
        new(Enum.GetValues<PeriodType>().Select(p => new CustomKeyValuePair<PeriodType, string>(p, p.ToString())));

    public ObservableCollection<CustomKeyValuePair<GroupByType, string>> GroupByItems { get; } =
        new(Enum.GetValues<GroupByType>().Select(g => new CustomKeyValuePair<GroupByType, string>(g, g.ToString())));

    CustomKeyValuePair<PeriodType, string> selectedPeriod;
    /// <summary>
    /// The custom period shows the start and end date pickers.
    /// </summary>
    public CustomKeyValuePair<PeriodType, string> SelectedPeriod
    {
        get => selectedPeriod;
        set
        {
            Set(ref selectedPeriod, value);
            // A null selection hides the custom date pickers.
            ShowCustomDate = value?.Key == PeriodType.CustomPeriod;
        }
    }

    CustomKeyValuePair<GroupByType, string> selectedGroupBy;
    public CustomKeyValuePair<GroupByType, string> SelectedGroupBy { get => selectedGroupBy; set => Set(ref selectedGroupBy, value); }

    /// <summary>
    /// These start as empty collections, so bindings never see null before LoadFilters runs.
    /// </summary>
    ObservableCollection<DashboardFilterItem> clients = new(), branches = new(), employees = new(), accounts = new();
    public ObservableCollection<DashboardFilterItem> Clients { get => clients; set => Set(ref clients, value); }
    public ObservableCollection<DashboardFilterItem> Branches { get => branches; set => Set(ref branches, value); }
    public ObservableCollection<DashboardFilterItem> Employees { get => employees; set => Set(ref employees, value); }
    public ObservableCollection<DashboardFilterItem> Accounts { get => accounts; set => Set(ref accounts, value); }

    DashboardFilterItem selectedClient, selectedBranch, selectedEmployee, selectedAccount;
    public DashboardFilterItem SelectedClient { get => selectedClient; set => Set(ref selectedClient, value); }
    public DashboardFilterItem SelectedBranch { get => selectedBranch; set => Set(ref selectedBranch, value); }
    public DashboardFilterItem SelectedEmployee { get => selectedEmployee; set => Set(ref selectedEmployee, value); }
    public DashboardFilterItem SelectedAccount { get => selectedAccount; set => Set(ref selectedAccount, value); }

    /// <summary>
    /// A field agent (BGO) sees only his own branch and work, so those pickers are locked for him.
    /// </summary>
    public bool IsNotBgo => RuntimeStorage.Instance().CurrentUser?.Roles.IsInAny(["organization_bgo"]) != true;

    /// <summary>
    /// Pie only, bars only, or both.
    /// </summary>
    public List<string> ChartTypes { get; } = [AppResources.PieChart, AppResources.BarChart, AppResources.PieAndBarChart];

    string selectedChartType;
    public string SelectedChartType
    {
        get => selectedChartType;
        set
        {
            Set(ref selectedChartType, value);
            // Compared by position in ChartTypes: the bar-only entry hides the pie and the
            // pie-only entry hides the bars. Both other cases show both charts, the combined entry
            // and null alike.
            ShowPie = value != ChartTypes[1];
            ShowBar = value != ChartTypes[0];
        }
    }

    bool showCustomDate, showDataTables, showPie, showBar;
    public bool ShowCustomDate { get => showCustomDate; set => Set(ref showCustomDate, value); }
    public bool ShowDataTables { get => showDataTables; set => Set(ref showDataTables, value); }
    public bool ShowPie { get => showPie; set => Set(ref showPie, value); }
    public bool ShowBar { get => showBar; set => Set(ref showBar, value); }

    DateTime? start, end;
    /// <summary>
    /// Start and End are sent only while ShowCustomDate is true.
    /// </summary>
    public DateTime? Start { get => start; set => Set(ref start, value); }
    public DateTime? End { get => end; set => Set(ref end, value); }

    DashboardReport report = new();
    public DashboardReport Report { get => report; set => Set(ref report, value); }

    /// <summary>
    /// Fills the client, employee, branch and account pickers with what the signed-in user may
    /// filter on; done when the page loads.
    /// </summary>
    public async Task LoadFilters()
    {
        // When no data comes back, the pickers keep their current lists and the alert shows the
        // error text, or an empty message.
        var response = await api.GetFilterAsync();
        var filters = response.ResponseData;
        if (filters is null)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
            return;
        }

        if (filters.Clients is not null)
        {
            // The count is read before the insert, so 3 clients show "(3)" and the list then holds
            // 4 items with the placeholder first.
            filters.Clients.Insert(0, new DashboardFilterItem() { DisplayName = AppResources.SelectClient + " (" + filters.Clients.Count + ")" });
            Clients = new ObservableCollection<DashboardFilterItem>(filters.Clients);
            // Unlike the other pickers, an existing client choice is kept when filters are loaded
            // again.
            if (SelectedClient is null)
            {
                // After the insert Count is at least 1, so the placeholder is selected.
                SelectedClient = Clients.Count > 0 ? Clients[0] : new();
            }
        }

        if (filters.Employees is not null)
        {
            filters.Employees.Insert(0, new DashboardFilterItem() { DisplayName = AppResources.SelectEmployee + " (" + filters.Employees.Count + ")" });
            Employees = new ObservableCollection<DashboardFilterItem>(filters.Employees);
            SelectedEmployee = Employees.Count > 0 ? Employees[0] : new();
        }

        if (filters.Branches is not null)
        {
            filters.Branches.Insert(0, new DashboardFilterItem() { DisplayName = AppResources.BranchsCheckboxes + " (" + filters.Branches.Count + ")" });
            Branches = new ObservableCollection<DashboardFilterItem>(filters.Branches);
            SelectedBranch = Branches.Count > 0 ? Branches[0] : new();
        }

        if (filters.Accounts is not null)
        {
            filters.Accounts.Insert(0, new DashboardFilterItem() { DisplayName = AppResources.SelectAccount + " (" + filters.Accounts.Count + ")" });
            Accounts = new ObservableCollection<DashboardFilterItem>(filters.Accounts);
            SelectedAccount = Accounts.Count > 0 ? Accounts[0] : new();
        }
    }

    [RelayCommand]
    async Task ProcessTransactions()
    {
        // Ignores taps while a request is still running.
        if (IsBusy)
            return;

        // Checked before IsBusy is set, so an offline attempt never shows the busy state.
        if (!NetworkHelper.IsConnected)
        {
            await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), AppResources.InternetConnectivityCheck);
            return;
        }

        try
        {
            IsBusy = true;

            // Awaits an unfinished task, so the method suspends here and the rest runs as a
            // continuation after IsBusy is set.
            await Task.Delay(1);

            // Clears the previous results before the new request.
            Report = new DashboardReport();

            // Each with expression below produces a changed copy. Period and GroupBy keep their
            // default values when nothing is selected.
            DashboardRequestModel request = new(default, default);

            if (SelectedPeriod is not null)
            {
                request = request with { Period = SelectedPeriod.Key };
            }

            if (SelectedGroupBy is not null)
            {
                request = request with { GroupBy = SelectedGroupBy.Key };
            }

            DateTime? StartDate = null;
            DateTime? EndDate = null;

            // Dates are sent only for the custom period, so dates picked earlier are dropped once
            // another period is chosen.
            if (ShowCustomDate && Start is not null)
            {
                StartDate = Start;
            }
            if (ShowCustomDate && End is not null)
            {
                EndDate = End;
            }


            // A missing selection sends a null id for that filter.
            var clientId = (SelectedClient is not null) ? SelectedClient.Id : null;
            var employeeId = (SelectedEmployee is not null) ? SelectedEmployee.Id : null;
            var response = await api.GetTransactionsReportsAsync(request with { ClientId = clientId, EmployeeId = employeeId, AccountId = SelectedAccount?.Id, BranchId = SelectedBranch?.Id, Start = StartDate, End = EndDate });

            List<string> errors = [];

            // A null response shows no alert and leaves the report empty.
            if (response is not null)
            {

                if (response.ResponseData is not null)
                {
                    Report = response.ResponseData;
                }

                // Before any chart type is picked, both flags are false; this shows both charts so
                // the report is visible.
                if (!ShowPie && !ShowBar)
                {
                    ShowPie = true;
                    ShowBar = true;
                }
                // Re-raises the notification for ShowDataTables without changing its value.
                OnPropertyChanged(nameof(ShowDataTables));


                // errors is never filled in this method, so only the server message branch can
                // alert.
                if (errors.Count > 0)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Message + "\n" + string.Join("\n", errors));
                }
                else
                {
                    // Message takes precedence. If Message is an empty string and Error is set,
                    // the empty Message is still chosen, so no alert appears.
                    if (!string.IsNullOrEmpty(response.Message ?? response.Error))
                    {
                        if (response.Success)
                        {
                            // A successful response that carries a message is shown as a success
                            // alert.
                            await AlertService.DisplayAlertAsync(TranslateService.Translate("success"), response.Message);
                        }
                        else
                        {
                            await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Message ?? response.Error);
                        }
                    }
                }
            }
        }
        catch (TimeoutException)
        {
            // Caught before the general handler, so timeouts get the server connectivity message
            // instead of the exception text.
            await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), AppResources.ServerConnectivityCheck);
            IsBusy = false;
        }
        catch (Exception ex)
        {
            // Any other failure shows the exception message under the generic error text.
            await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), AppResources.AnErrorOccured + "\n" + ex.Message + "\n");
            IsBusy = false;
        }
        finally
        {
            // Runs on success and on failure, so the busy indicator always stops.
            IsBusy = false;
            GC.Collect();
        }
    }
}
