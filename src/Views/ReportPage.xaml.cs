/*
 * Shows a preview report page bound to an injected view model, reloading the report each time the
 * page appears.
 */
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class ReportPage : ContentPage
{
    readonly PreviewReportViewModel _vm;
    public ReportPage(PreviewReportViewModel vm)
    {
        _vm = vm;
        InitializeComponent();
        BindingContext = _vm;
    }

    protected override void OnAppearing()
    {
        // Passes the page itself as the command parameter, before the base appearing logic runs.
        _vm.LoadPreviewReportCommand.Execute(this);
        base.OnAppearing();
    }
}
