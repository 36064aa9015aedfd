/*
 * Builds in code the visual tree for one transaction row on the sync page. The tree is a themed
 * Border holding a horizontal row with a state-colored strip, a remove button and a column of
 * bound detail labels. CreateTransactionItem creates a new TransactionItemTemplate on each call
 * and returns the Border from LoadDataTemplate, so rows never share elements. Bindings without an
 * explicit source resolve against the row's BindingContext, which is the transaction item. Only
 * the remove command looks up to an ancestor DataSyncViewModel.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views
{
    public partial class DataSyncPage : ContentPage
    {
        /// <summary>
        /// Static and parameterless, returning object, which is the Func&lt;object&gt; shape a
        /// DataTemplate load function takes.
        /// </summary>
        private static object CreateTransactionItem() => new TransactionItemTemplate().LoadDataTemplate();

        private sealed partial class TransactionItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var border = new Border
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                };

                // The app-theme extension is evaluated by hand here. It picks the
                // ThemePrimaryWhiteColor resource in light theme and Gray900 in dark theme.
                var themeBackground = new AppThemeBindingExtension
                {
                    Light = new DynamicResource("ThemePrimaryWhiteColor"),
                    Dark = new DynamicResource("Gray900"),
                };
                // ProvideValue reads its target from IProvideValueTarget, so the border and its
                // BackgroundColor property are registered before the call.
                var themeServices = new XamlServiceProvider();
                themeServices.Add(typeof(IProvideValueTarget), new ValueTargetProvider(border, VisualElement.BackgroundColorProperty));
                border.SetBinding(VisualElement.BackgroundColorProperty,
                    ((IMarkupExtension<BindingBase>)themeBackground).ProvideValue(themeServices));

                var row = new HorizontalStackLayout();

                // A -5 margin on every side pulls the 15-wide strip outward past the row's edges.
                var stateBar = new VerticalStackLayout
                {
                    WidthRequest = 15,
                    Margin = new Thickness(-5),
                };
                Grid.SetColumn(stateBar, 0);
                // Each trigger compares the item's State string exactly. Created and Pending share
                // the button color. Any other State, null included, leaves the strip's background
                // unset.
                stateBar.Triggers.Add(CreateStateTrigger("Completed", "ThemeGreenColor"));
                stateBar.Triggers.Add(CreateStateTrigger("Created", "ThemeButtonColor"));
                stateBar.Triggers.Add(CreateStateTrigger("Pending", "ThemeButtonColor"));
                row.Children.Add(stateBar);

                var removeButton = new Button();
                // FindAncestorBindingContext walks up the visual tree to the first BindingContext
                // of type DataSyncViewModel, because the item itself has no remove command.
                removeButton.SetBinding(Button.CommandProperty, new Binding("RemoveTransactionCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(DataSyncViewModel))));
                // Binding "." passes the whole transaction item as the parameter, so the command
                // knows which row to remove.
                removeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                removeButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeButtonColor");
                var removeIcon = new FontImageSource
                {
                    FontFamily = "MaterialOutlined",
                    Glyph = "\uE92B",
                };
                // The icon color comes from a dynamic resource, so it follows later changes to
                // ThemeRedColor.
                removeIcon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeRedColor");
                removeButton.ImageSource = removeIcon;
                row.Children.Add(removeButton);

                var contentGrid = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star)),
                };

                var details = new VerticalStackLayout();
                Grid.SetColumn(details, 0);

                var clientRow = new HorizontalStackLayout { Spacing = 10 };
                var clientNameLabel = new Label { FontAttributes = FontAttributes.Bold };
                clientNameLabel.SetBinding(Label.TextProperty, new Binding("ClientDisplayName"));
                clientRow.Children.Add(clientNameLabel);
                var accountLabel = new Label { FontAttributes = FontAttributes.Bold };
                accountLabel.SetBinding(Label.TextProperty, new Binding("AccountDescription"));
                clientRow.Children.Add(accountLabel);
                details.Children.Add(clientRow);

                var clientDescriptionLabel = new Label { FontAttributes = FontAttributes.Bold };
                clientDescriptionLabel.SetBinding(Label.TextProperty, new Binding("ClientDescription"));
                details.Children.Add(clientDescriptionLabel);

                var amountRow = new HorizontalStackLayout { Spacing = 10 };
                var amountLabel = new Label { FontAttributes = FontAttributes.Bold };
                // N0 adds group separators and rounds away decimals. For example, 1234567.8 shows
                // as 1,234,568 under an en-US culture.
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "{0:N0}"));
                amountRow.Children.Add(amountLabel);
                var stateLabel = new Label { FontAttributes = FontAttributes.Italic };
                stateLabel.SetBinding(Label.TextProperty, new Binding("State"));
                amountRow.Children.Add(stateLabel);
                // The state icon has no trigger, unlike the strip. It shows the same green glyph
                // whatever State holds.
                var stateImage = new Image
                {
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.Start,
                };
                var stateIcon = new FontImageSource
                {
                    FontFamily = "MaterialOutlined",
                    Glyph = "\uE86C",
                };
                stateIcon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeGreenColor");
                stateImage.Source = stateIcon;
                amountRow.Children.Add(stateImage);
                details.Children.Add(amountRow);

                var authorRow = new HorizontalStackLayout { Spacing = 8 };
                var authorCaption = new Label();
                // The caption text is looked up as the resource keyed "author", not bound to the
                // item.
                authorCaption.SetDynamicResource(Label.TextProperty, "author");
                authorRow.Children.Add(authorCaption);
                var authorLabel = new Label();
                authorLabel.SetBinding(Label.TextProperty, new Binding("AuthorDisplayName"));
                authorRow.Children.Add(authorLabel);
                details.Children.Add(authorRow);

                var payAtLabel = new Label { HorizontalOptions = LayoutOptions.Start };
                // PayAt has no string format, so the label shows the value's default text
                // conversion.
                payAtLabel.SetBinding(Label.TextProperty, new Binding("PayAt"));
                details.Children.Add(payAtLabel);

                contentGrid.Children.Add(details);
                row.Children.Add(contentGrid);
                // The Border is the template's root. Its content is the row holding the strip, the
                // button and the detail grid.
                border.Content = row;
                return border;
            }

            /// <summary>
            /// Builds a trigger for VerticalStackLayout that sets BackgroundColor to the resource
            /// named by colorKey while the bound State equals state. When State changes to another
            /// value, the setter's effect is undone.
            /// </summary>
            private static DataTrigger CreateStateTrigger(string state, string colorKey)
            {
                return new DataTrigger(typeof(VerticalStackLayout))
                {
                    Binding = new Binding("State"),
                    Value = state,
                    Setters =
                    {
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = new DynamicResource(colorKey),
                        },
                    },
                };
            }
        }
    }
}
