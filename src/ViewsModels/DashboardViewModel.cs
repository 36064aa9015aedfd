using System.Collections.ObjectModel;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using QUAVERIX.DataModels.DashboardGlobal;
using QUAVERIX.Helpers;
using QUAVERIX.Resources.Languages;
using QUAVERIX.Services;
using QUAVERIX.ViewModels;
namespace QUAVERIX.ViewsModels;

/// <summary>
/// ViewsModels/DashboardViewModel.cs
/// </summary>

public partial class DashboardViewModel : BaseViewModel
{
    #region Constructor

    /// <summary>
    /// Localizes the period and grouping labels before the page binds to them.
    /// </summary>
    public DashboardViewModel()
    {
        PeriodOrGroupByLocalizer.Initialize(Periods, GroupByItems);
    }
    #endregion

    [RelayCommand]
    async Task ProcessTransactions()
    {
        // Prevents a second report load while one is already running.
        if (IsBusy)
            return;

        if (!NetworkHelper.IsConnected)
        {
            await CloseAllPopup();
            ExceptionLocalizer.HandleException(
                new NetworkAccessoException(Messages._InternetConnectivityCheck),
                Messages._InternetConnectivityCheck
            );
            return;
        }

        try
        {
            IsBusy = true;

            // Yields once so the busy indicator can render before the heavier work starts.
            await Task.Delay(1);

            await Animate();

            Report = new DashboardReport();

            // With no period selected, a default Frequency is sent; GroupBy is still applied to
            // it.
            Frequency CurrentFrequency = new();

            if (SelectedPeriod is not null)
            {
                CurrentFrequency = new(SelectedPeriod.Key, Start, End);
            }

            if (SelectedGroupBy is not null)
            {
                CurrentFrequency.GroupBy = SelectedGroupBy.Key;
            }

            DateTime? StartDate = null;
            DateTime? EndDate = null;

            // Start and End are only sent when custom dates are shown; otherwise the server gets
            // null dates even if pickers hold values.
            if (ShowCustomDate && Start is not null)
            {
                StartDate = (DateTime)Start;
            }
            if (ShowCustomDate && End is not null)
            {
                EndDate = (DateTime)End;
            }


            var clientId = (SelectedClient is not null) ? SelectedClient.AccountId : null;
            var empClientId = (SelectedEmployee is not null) ? SelectedEmployee.AccountId : null;
            // SelectedAccount is dereferenced without a null check, so an account must be selected
            // before this runs.
            var datas = await api.GetDashboardReport(clientId, empClientId, SelectedAccount.AccountId, CurrentFrequency, StartDate, EndDate, SelectedDashboardPage);

            List<string> errors = [];

            if (datas is not null)
            {

                // Personal accounts show the plain balance; every other type shows the solidarity
                // balance, the contribution ratios and the exchange data as indented JSON.
                if (SelectedAccount.AccountType == AccountType.Personal)
                {
                    AccountBalance = datas.AccountBalance ?? 0;
                    MontantTotalTransactions = AppResources.Dashboard_Balance + " :"
                    + Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + " " + AccountBalance.ToString("N0");
                }
                else
                {
                    AccountBalance = datas.SolidarityBalance ?? 0;
                    
                    MontantTotalTransactions = AppResources.SolidarityDashboard_Summary_TotalBalance + " :"
                    + Device.GetNamedSize(NamedSize.Medium, typeof(Label)) + " " + AccountBalance.ToString("N0");
                    
                    NbContributionsAttendees = datas.SolidarityContributionRatio ?? "";
                    NbContributionsAmountRatio = datas.ContributionAmountRatio ?? "";

                    AccountDatas = JsonSerializer.Serialize<DatasReceptionRoot>(datas.ExchangeDatas, new JsonSerializerOptions { WriteIndented = true });
                }

                var load = await Load();


                if (datas.Report is not null)
                {
                    Report = datas.Report;
                }

                if (datas.Clients is not null)
                {
                    // A placeholder entry is inserted at index 0 and its label counts the real
                    // entries before insertion, e.g. 4 clients give "(4)" in a list of 5.
                    datas.Clients.Insert(0, new DataModels.AccountGlobal.RelayAccount() { AccountNumber = AppResources.SelectClient + " (" + datas.Clients.Count + ")" });
                    Clients = new ObservableCollection<DataModels.AccountGlobal.RelayAccount>(datas.Clients);
                    if (SelectedClient is null)
                    {
                        // An existing client choice survives a reload; only an empty selection
                        // falls back to the placeholder.
                        SelectedClient = Clients.Count > 0 ? Clients[0] : new();
                    }
                }

                if (datas.Employees is not null)
                {
                    datas.Employees.Insert(0, new DataModels.AccountGlobal.RelayAccount() { AccountNumber = AppResources.SelectEmployee + " (" + datas.Employees.Count + ")" });
                    Employees = new ObservableCollection<DataModels.AccountGlobal.RelayAccount>(datas.Employees);
                    // Unlike clients, the employee selection is reset on every load.
                    SelectedEmployee = Employees.Count > 0 && EmployeeFromClient ? Employees[0] : new();
                }

                // Branches are rebuilt only when Load reports true; otherwise the busy flag is
                // cleared here.
                if (load)
                {
                    OnPropertyChanged(nameof(ShowBilanEmployee));
                    OnPropertyChanged(nameof(EmployeeFromClient));

                    if (datas.Branchs is not null)
                    {
                        datas.Branchs.Insert(0, new DataModels.BranchGlobal.Branch() { Description = AppResources.BranchsCheckboxes + " (" + datas.Branchs.Count + ")" });
                        Branchs = new ObservableCollection<DataModels.BranchGlobal.Branch>(datas.Branchs);
                        SelectedBranch = Branchs.Count > 0 ? Branchs[0] : new();
                    }
                }
                else
                {
                    IsBusy = false;
                }

                AddRemoveKeyValue();
                var load2 = await Load();

                // If both chart kinds were hidden, both are turned back on so the report is never
                // shown without charts.
                if (!ShowPie && !ShowBar)
                {
                    ShowPie = true;
                    ShowBar = true;
                }
                OnPropertyChanged(nameof(ShowDataTables));


                // errors is never filled in this method, so only the server message branch can
                // toast.
                if (errors.Count > 0)
                {
                    await toast.ErrorToast(datas.Message + "\n" + string.Join("\n", errors));
                }
                else
                {
                    if (!string.IsNullOrEmpty(datas.Message))
                    {
                        if (datas.Success)
                        {
                            await toast.SuccessToast(datas.Message);
                        }
                        else
                        {
                            await toast.ErrorToast(datas.Message);
                        }
                    }
                }
            }
            else
            {
                IsBusy = false;

                // A null response is treated as having no account, and the account-creation form
                // is opened.
                hasAccount = false;
                OnPropertyChanged(nameof(hasAccount));

                NewAccounts.Clear();
                await popup.NextPopup(new DynamicFormPopup(this, 13));

            }
        }
        catch (TimeoutException timeout_ex)
        {
            await toast.ErrorToast(Messages._ThisInstanceHasAlreadyBeenDisposed + " " + Messages._ServerConnectivityCheck);
            logger.LogError(timeout_ex.Message, timeout_ex.StackTrace);
            IsBusy = false;
        }
        catch (Exception ex)
        {
            await toast.ErrorToast(Messages._AnErrorOccured + "\n" + ex.Message + "\n");
            logger.LogError(ex.Message, ex.StackTrace);
            IsBusy = false;
        }
        finally
        {
            // Runs on success and on failure, so popups opened by Animate are always hidden.
            await HideAllPopup();
            GC.Collect();
        }
    }

    [RelayCommand]
    async Task SaveAndSend()
    {
        await popup.NextPopup(new ProcessSendReceiveExchangeDataFormPopup(this));
    }
}
