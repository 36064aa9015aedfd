/*
 * Builds the Shell flyout header in code: a theme-coloured ContentView around a centred stack
 * holding an environment-dependent picture, a user name label and a language switch row. The
 * background follows the app theme at build time and on every later theme change. The picture
 * source and all texts come from bindings on Environnement, UserName, IsFrench and LanguageLabel,
 * resolved against whatever BindingContext the header receives.
 */
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using QUAVERIX.Views;

namespace QUAVERIX
{
    public partial class AppShell : Shell
    {
        private static object LoadFlyoutHeaderTemplate()
        {
            var header = new ContentView();

            void ApplyThemeBackground()
            {
                // Dark picks the Gray950 resource, while Light or Unspecified picks ThemeBgColor;
                // a dynamic resource also tracks later edits to that resource.
                var key = Application.Current?.RequestedTheme == AppTheme.Dark ? "Gray950" : "ThemeBgColor";
                header.SetDynamicResource(VisualElement.BackgroundColorProperty, key);
            }

            ApplyThemeBackground();
            if (Application.Current != null)
            {
                // Without this subscription the background would keep the colour chosen at
                // creation; the lambda captures this header instance.
                Application.Current.RequestedThemeChanged += (sender, e) => ApplyThemeBackground();
            }

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            var picture = new Image
            {
                Margin = new Thickness(5),
                HeightRequest = 128,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // Only a trigger whose string equals Environnement sets Source; for any other value
            // none fires and Source stays unset.
            picture.Triggers.Add(CreateEnvironmentTrigger("DEV", "pic_man.png"));
            picture.Triggers.Add(CreateEnvironmentTrigger("PROD", "pic_man_colour.png"));
            picture.Triggers.Add(CreateEnvironmentTrigger("UAT", "usr_plus.png"));
            layout.Children.Add(picture);

            var userName = new Label
            {
                Margin = new Thickness(20, 0),
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label))
            };
            userName.SetBinding(Label.TextProperty, new Binding("UserName"));
            layout.Children.Add(userName);

            var languageRow = new HorizontalStackLayout
            {
                Spacing = 20,
                Margin = new Thickness(20, 0)
            };

            var languageSwitch = new Switch();
            // Switch.IsToggled binds two-way by default, so toggling writes back to IsFrench.
            languageSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsFrench"));
            languageRow.Children.Add(languageSwitch);

            var languageLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            };
            languageLabel.SetBinding(Label.TextProperty, new Binding("LanguageLabel"));
            languageRow.Children.Add(languageLabel);

            layout.Children.Add(languageRow);

            header.Content = layout;
            return header;
        }

        private static DataTrigger CreateEnvironmentTrigger(string environment, string imageFile)
        {
            // The trigger applies its setter while the bound Environnement value equals the given
            // environment string.
            var trigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("Environnement"),
                Value = environment
            };
            trigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = ImageSource.FromFile(imageFile)
            });
            return trigger;
        }
    }
}
