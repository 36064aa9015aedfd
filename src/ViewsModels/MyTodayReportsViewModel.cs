/*
 * Lists today's reports from the cash collect service, newest first by CreatedOn, and lets the
 * agent pay one in; a successful payment reloads the list so it shows the server's current data.
 * Details are not shown here. The command hands the report to the PreviewReportViewModel resolved
 * from ServiceHelper, which makes it its current report and pushes the report page. PageTitle
 * combines a translated label with the current count and is re-announced after each load.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// The agent's reports of today; a created report can be paid in, which makes a deposit for a
    /// supervisor to confirm.
    /// </summary>
    public class MyTodayReportsViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _service;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<ReportDto> MyReports { get; } = new();
        public Command LoadDataCommand { get; private set; }
        public Command DetailsCommand { get; private set; }
        public Command PayCommand { get; private set; }

        public MyTodayReportsViewModel(CashCollectService service)
        {
            _service = service;
            LoadDataCommand = new Command(async () => await GetMyTodayReportsAsync());
            // The details are shown on the report page, by its own view model.
            DetailsCommand = new Command<ReportDto>((report) => ServiceHelper.GetService<PreviewReportViewModel>().DetailsCommand.Execute(report));
            PayCommand = new Command<string>(async (reportId) => await PayAsync(reportId));
        }

        public MyTodayReportsViewModel() : this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        /// <summary>
        /// With 3 reports this reads the translated "reports" text followed by (3); as a computed
        /// value it refreshes on the page only when PropertyChanged is raised for it.
        /// </summary>
        public string PageTitle => $"{TranslateService.Translate("reports")} ({MyReports.Count})";

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        public async Task GetMyTodayReportsAsync()
        {
            IsBusy = true;
            try
            {
                var response = await _service.GetTodayReports();
                // Cleared before the result is checked, so a failed load shows an empty list along
                // with the alert.
                MyReports.Clear();
                if (response.Success && response.ResponseData != null)
                {
                    foreach (var report in response.ResponseData.OrderByDescending(x => x.CreatedOn))
                        MyReports.Add(report);
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), response.Error ?? "");
                }
                // Raised on both branches, because the Clear above may already have changed the
                // count.
                OnPropertyChanged(nameof(PageTitle));
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task PayAsync(string reportId)
        {
            // No busy flag is set around the payment itself; only the reload that follows a
            // success sets it.
            var response = await _service.PayReport(reportId);
            if (response.Success)
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("cashdeposit"), TranslateService.Translate("success"));
                await GetMyTodayReportsAsync();
            }
            else
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
            }
        }
    }
}
