/*
 * Drives the report page from a single CurrentReport. It is either the preview fetched from the
 * cash collect service, a report just created from that preview, or a report passed to
 * DetailsAsync before the page is pushed with this same instance. Setting CurrentReport also
 * announces ShowFlow and CanCreateReport, which are computed from it, so the flow section and the
 * create action follow it. LoadPreviewReportAsync does nothing while a report is set, so
 * ClearReport must run before the preview can be fetched again.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;
using System.ComponentModel;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// The report page: the preview of the agent's open collections, from which a report is
    /// created, or a report opened for its details.
    /// </summary>
    public class PreviewReportViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private readonly CashCollectService _service;
        private ReportDto _currentReport;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Command LoadPreviewReportCommand { get; private set; }
        public Command CreateReportCommand { get; private set; }
        public Command DetailsCommand { get; private set; }

        public PreviewReportViewModel(CashCollectService service)
        {
            _service = service;
            LoadPreviewReportCommand = new Command(async () => await LoadPreviewReportAsync());
            CreateReportCommand = new Command(async () => await CreateReportAsync());
            DetailsCommand = new Command<ReportDto>(async (report) => await DetailsAsync(report));
        }

        public PreviewReportViewModel() : this(ServiceHelper.GetService<CashCollectService>())
        {
        }

        public ReportDto CurrentReport
        {
            get => _currentReport;
            set
            {
                _currentReport = value;
                OnPropertyChanged(nameof(CurrentReport));
                OnPropertyChanged(nameof(ShowFlow));
                OnPropertyChanged(nameof(CanCreateReport));
            }
        }

        /// <summary>A created report shows its state flow; the preview has none.</summary>
        public bool ShowFlow => !string.IsNullOrEmpty(CurrentReport?.ReportId);

        /// <summary>
        /// For example, a preview with two transactions and an empty ReportId allows creation,
        /// while a created report carrying a ReportId never does.
        /// </summary>
        public bool CanCreateReport => CurrentReport != null && !ShowFlow && CurrentReport.Transactions.Count > 0;

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        public void ClearReport()
        {
            // Going through the property also re-announces ShowFlow and CanCreateReport.
            CurrentReport = null;
        }

        /// <summary>Loads the preview unless a report is already shown (opened for its details).</summary>
        public async Task LoadPreviewReportAsync()
        {
            if (CurrentReport != null)
                return;
            IsBusy = true;
            try
            {
                var response = await _service.GetPreviewReport();
                // On failure CurrentReport stays null, so the next load call tries again.
                if (response.Success && response.ResponseData != null)
                    CurrentReport = response.ResponseData;
                else
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), response.Error ?? "");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task CreateReportAsync()
        {
            IsBusy = true;
            try
            {
                var response = await _service.CreateReport();
                if (response.Success && response.ResponseData != null)
                {
                    // The created report replaces the preview; once it carries a ReportId,
                    // ShowFlow turns true and CanCreateReport false.
                    CurrentReport = response.ResponseData;
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), TranslateService.Translate("success"));
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), response.Error ?? "");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task DetailsAsync(ReportDto report)
        {
            // Set before the push so the page, built on this same view model, opens on this
            // report; it also stops LoadPreviewReportAsync from replacing it.
            CurrentReport = report;
            await Shell.Current.Navigation.PushAsync(new ReportPage(this));
        }
    }
}
