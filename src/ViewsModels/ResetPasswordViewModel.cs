/*
 * Drives a password change form: ResetCommand sends the old and new password, security code and
 * UserId to SecurityService. On a confirmed result it shows a success alert, closes the modal page
 * and starts a logout. The result is kept in _isSuccess, which CloseModalPageAsync reads to choose
 * between popping the modal page and clearing stored preferences with an error alert. UserId has
 * to be set before a reset, for example through SetUserId, because it is copied into the request.
 */
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.Models.DataModels;
using QUAVERIX.Services;
using System.ComponentModel;
using Microsoft.Maui.Storage;

namespace QUAVERIX.ViewsModels
{
    /// <summary>
    /// View model for the password change form.
    /// </summary>
    public class ResetPasswordViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    // A null property name tells bindings that every property may have changed,
                    // not just IsBusy.
                    OnPropertyChanged(null);
                }
            }
        }

        private readonly SecurityService _securityService;

        public ResetPasswordViewModel(SecurityService securityService)
        {
            _securityService = securityService;

            // The command reads OldPassword, NewPassword and Code when it runs, so it sends
            // whatever the bindings hold at that moment.
            ResetCommand = new Command(
            async () =>
            {
                await ResetPassword(OldPassword, NewPassword, Code);
            });

            CloseCommand = new Command(async () =>
            {
                await CloseModalPageAsync();
            });
        }

        public ResetPasswordViewModel()
     : this(ServiceHelper.GetService<SecurityService>())
        {
        }

        public string NewPassword { get; set; }
        public string OldPassword { get; set; }
        public Command ResetCommand { get; private set; }

        public string UserId { get; set; }
        public string Code { get; set; }

        public Command CloseCommand { get; private set; }

        /// <summary>
        /// False until a reset is confirmed, so CloseCommand used before that clears preferences
        /// instead of closing the page.
        /// </summary>
        private bool _isSuccess;

        public async Task ResetPassword(string oldpassword, string newpassword, string code)
        {
            IsBusy = true;

            try
            {
                var model = new UpdateUserPasswordModel
                {
                    OldPassword = oldpassword,
                    NewPassword = newpassword,
                    SecurityCode = code,
                    UserId = this.UserId,
                };

                var response = await _securityService.UpdateUserPassword(model);

                // Success needs both a successful response and ResponseData equal to true; a
                // successful response carrying false or no data counts as a failure.
                _isSuccess = response.Success && response.ResponseData == true;

                if (response.Success && response.ResponseData == true)
                {
                    IsBusy = false;

                    await AlertService.DisplayAlertAsync(TranslateService.Translate("resetpage"), TranslateService.Translate("success"));

                    // Runs after _isSuccess has been set to true, so this close pops the modal
                    // page.
                    await CloseModalPageAsync();

                    ServiceHelper.GetService<AppShellViewModel>().LogOutAsync();
                }
                else
                {
                    // Falls back to an empty message when the service gives no error text.
                    await AlertService.DisplayAlertAsync(TranslateService.Translate("resetpage"), response.Error ?? "");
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

        public void SetUserId(string id)
        {
            UserId = id;
        }

        public async Task CloseModalPageAsync()
        {
            if (_isSuccess)
            {
                await Shell.Current.Navigation.PopModalAsync();
            }
            else
            {
                Preferences.Clear();
                await AlertService.DisplayAlertAsync(TranslateService.Translate("resetpage"), "Error");
            }
        }
    }
}
