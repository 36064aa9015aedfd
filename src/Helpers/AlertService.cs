using QUAVERIX.Models.Dtos;

namespace QUAVERIX.Helpers;

/// <summary>
/// Alerts shown on the page the user sees: the top modal page if any, else the shell's page.
/// </summary>
public static class AlertService
{
    static Page CurrentPage
    {
        get
        {
            var root = Application.Current?.Windows.FirstOrDefault()?.Page;
            return root?.Navigation.ModalStack.LastOrDefault() ?? Shell.Current?.CurrentPage ?? root;
        }
    }

    public static Task DisplayAlertAsync(string title, string message) =>
        CurrentPage?.DisplayAlertAsync(title, message, "OK") ?? Task.CompletedTask;

    public static Task DisplayDetailsAsync(string title, ContactDetailsDto dto) =>
        DisplayAlertAsync(title, dto.ToString());
}
