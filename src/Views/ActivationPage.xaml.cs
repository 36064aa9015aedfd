namespace QUAVERIX.Views
{
    public partial class ActivationPage : ContentPage
    {
        /// <summary>
        /// Code-behind loads the XAML; bindings like IsBusy resolve against BindingContext, the page itself.
        /// </summary>
        public ActivationPage()
        {
            // Must run first so named XAML elements exist before use.
            InitializeComponent();
            // No view model is declared: IsBusy binds to the page's own IsBusy.
            BindingContext = this;
        }
    }
}
