/*
 * Loads a preview report from CashCollectService and exposes its fields as bindable properties,
 * each of which raises PropertyChanged only when its value actually changes. LoadDataCommand
 * fetches the preview and copies its fields into those properties. PrintCommand creates a report
 * and, on success, reloads the preview so the bound values reflect the result. Failures, whether
 * reported in the response or thrown, are caught inside each method and shown as an alert instead
 * of reaching the command.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QUAVERIX.Helpers;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using Microsoft.Maui.Controls;

namespace QUAVERIX.ViewsModels
{
    public class ReportViewModel:BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The service both commands call; assigned once in the constructor.
        /// </summary>
        private readonly CashCollectService _service;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by every property setter below after the backing field has been updated, so a
        /// binding that reads the property on notification gets the new value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        } 



        public int _clientCount;
        public int ClientCount
        {
            get => _clientCount;
            set
            {
                // A reload that returns the same number, for example a ClientCount of 3 both
                // times, raises no notification.
                if (_clientCount != value) 
                {
                    _clientCount = value;
                    OnPropertyChanged(nameof(ClientCount));
                }
            }
        }
        public int _balance;
        public int Balance
        {
            get => _balance;
            set
            {
                if (_balance != value)
                {
                    _balance = value;
                    OnPropertyChanged(nameof(Balance));
                }
            }
        }
      

        
        public string _reportid;
        public string ReportId
        {
            get => _reportid;
            set
            {
                if(_reportid != value)
                {
                    _reportid = value;
                    OnPropertyChanged(nameof(ReportId));
                }
            }
        }

        public string _employeeid;
        public string EmployeeId
        {
            get => _employeeid;
            set
            {
                if(_employeeid != value)
                {
                    _employeeid = value;
                    OnPropertyChanged(nameof(EmployeeId));
                }
            }
        }

        public string _state;
        public string State
        {
            get => _state;
            set
            {
                if(_state != value)
                {
                    _state = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }
        public string _description;
        public string Description
        {
            get => _description;
            set
            {
                if(_description != value)
                {
                    _description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        public DateTime _createdon;
        public DateTime Createdon
        {
            get => _createdon;
            set
            {
                if(_createdon != value)
                {
                    _createdon = value;
                    OnPropertyChanged(nameof(Createdon));
                }
            }
        }




        public Command PrintCommand { get; private set; }
        public Command LoadDataCommand {  get; private set; }


        public ReportViewModel(CashCollectService service)
        {
            _service = service;
         
            // The command parameter is ignored. Each method catches its own exceptions, which
            // matters because the async lambda's task is not awaited by the command.
            PrintCommand = new Command(async _ => await PrintAsync());
            LoadDataCommand = new Command(async _ => await GetReportAsync());
            
        }
        /// <summary>
        /// Resolves the service through ServiceHelper, so the view model can be created without
        /// being given one.
        /// </summary>
        public ReportViewModel(): this(ServiceHelper.GetService<CashCollectService>())
        {
        }
    

        public async Task GetReportAsync()
        {
            try
            {

                var response = await _service.GetPreviewReport();
                // Properties are copied only when the call succeeded and carried data. Otherwise
                // the previous values stay and the response's error text, or an empty string if
                // there is none, is shown under the translated "reports" title.
                if (response.Success && response.ResponseData != null)
                {

                    ClientCount = response.ResponseData.ClientCount;
                    Balance = response.ResponseData.Balance;
                    ReportId=response.ResponseData.ReportId;
                    Createdon= response.ResponseData.CreatedOn;
                    State = response.ResponseData.State;
                    Description = response.ResponseData.Description;
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), response.Error ?? "");

                }

            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and shown to the user.
                await Console.Out.WriteLineAsync(ex.Message);
                await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
            }
        }

        public async Task PrintAsync()
        {
            try
            {
                // Balance is 0 before any successful load, so this also blocks printing until a
                // preview with a nonzero balance has been loaded.
                if (Balance == 0)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), "Balance=0!");
                    return;
                }
                var response = await _service.CreateReport();
                if (response.Success && response.ResponseData != null)
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), TranslateService.Translate("success"));
                    // Reloads the preview after a successful creation so the properties show the
                    // state as it stands after the report.
                    await GetReportAsync();
                }
                else
                {
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("reports"), response.Error ?? "");

                }

            }
            catch (Exception ex)
            {
                // As in GetReportAsync, the message goes to the console and then to an alert.
                await Console.Out.WriteLineAsync(ex.Message);
                await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
            }
        }
    }
    
    }
