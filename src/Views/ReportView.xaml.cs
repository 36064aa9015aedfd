/*
 * Takes its ReportViewModel by injection and binds to it. On each appearance it runs
 * LoadDataCommand, passing the page itself as the parameter.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class ReportView : ContentPage
{
    private readonly ReportViewModel _vm;

    public ReportView(ReportViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        BindingContext = _vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _vm.LoadDataCommand.Execute(this);
    }
}
