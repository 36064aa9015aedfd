/*
 * Loads the organization's employees through the employee service into an observable collection
 * that a page binds to, and turns taps into Shell navigation to the create page or to a details
 * page built from the tapped employee's Id. LoadCommand runs LoadEmployeesAsync. That method sets
 * IsBusy around the request and replaces the collection's items only when the response succeeds
 * and carries data. A failed response or a thrown exception is shown in an alert rather than
 * passed on.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using QUAVERIX.Helpers;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Models.Dtos;
using QUAVERIX.Services;
using QUAVERIX.Views;

namespace QUAVERIX.ViewsModels;

/// <summary>
/// The Employees tab: the organization's employees, each opening its details page.
/// </summary>
public class EmployeeListViewModel : INotifyPropertyChanged
{
    private readonly EmployeeService _employeeService;
    private bool isBusy;

    public EmployeeListViewModel(EmployeeService employeeService)
    {
        _employeeService = employeeService;
        Employees = new ObservableCollection<EmployeeDto>();
        LoadCommand = new Command(async () => await LoadEmployeesAsync());
        AddEmployeeCommand = new Command(async () => await Shell.Current.GoToAsync("CreateEmployeePage"));
        // The command parameter must be an EmployeeDto, because its Id is read to build the
        // details page pushed onto the current Shell's navigation stack.
        DetailsCommand = new Command<EmployeeDto>(async (employee) => await Shell.Current.Navigation.PushAsync(new EmployeeDetailsPage(employee.Id)));
    }

    /// <summary>
    /// Resolves the service through ServiceHelper so the view model can be created without
    /// arguments.
    /// </summary>
    public EmployeeListViewModel() : this(ServiceHelper.GetService<EmployeeService>())
    {
    }

    public Command LoadCommand { get; private set; }
    public Command AddEmployeeCommand { get; private set; }
    public Command<EmployeeDto> DetailsCommand { get; private set; }

    public ObservableCollection<EmployeeDto> Employees { get; private set; }

    public bool IsBusy
    {
        get { return isBusy; }
        set
        {
            // Raising only on a real change means setting the same value again does not refresh
            // bindings.
            if (isBusy != value)
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public async Task LoadEmployeesAsync()
    {
        IsBusy = true;
        try
        {
            // A limit of 0 asks for every employee.
            var response = await _employeeService.GetAllEmployees(new GetAllModel { Limit = 0, Offset = 0, SortBy = "last_name", SortDirection = "asc" });
            if (response.Success && response.ResponseData != null)
            {
                // Clearing happens only after a good response, so a failed load leaves the
                // employees already shown in place.
                Employees.Clear();
                foreach (var employee in response.ResponseData)
                {
                    Employees.Add(employee);
                }
            }
            else
            {
                await AlertService.DisplayAlertAsync(TranslateService.Translate("error"), response.Error ?? "");
            }
        }
        catch (Exception ex)
        {
            await AlertService.DisplayAlertAsync("Exception", ex.Message ?? "");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
