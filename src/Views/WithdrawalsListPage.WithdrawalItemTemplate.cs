/*
 * Builds in code the visual tree for one withdrawal card in a list and returns its root Border. A
 * narrow stripe on the left takes its color from the item's State, and a details column holds
 * labels bound to the item, an account picker, a state-flow image and a grid of action buttons.
 * Item bindings resolve against the card's own binding context. Commands and the picker's accounts
 * are reached through a relative source that walks up to the nearest ancestor whose binding
 * context is a WithdrawalsListViewModel. Caption texts and colors are dynamic resources looked up
 * by key, so they follow resource dictionary changes.
 */
using QUAVERIX.ViewsModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace QUAVERIX.Views
{
    public partial class WithdrawalsListPage : ContentPage
    {
        private sealed partial class WithdrawalItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // Inside the template the binding context is the withdrawal item, so view-model
                // members are reached by searching up the tree for the first ancestor whose
                // BindingContext is a WithdrawalsListViewModel.
                static Binding ViewModelBinding(string path, BindingMode mode = BindingMode.Default) =>
                    new Binding(path, mode, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WithdrawalsListViewModel)));

                // The binding has no source, so it reads State from the item the card is showing.
                static BindingCondition StateIs(string state) =>
                    new BindingCondition { Binding = new Binding("State"), Value = state };

                // Pairs a view-model role flag with the value it must match, for use as a
                // MultiTrigger condition next to StateIs.
                static BindingCondition ViewModelFlag(string path, BindingMode mode, object value) =>
                    new BindingCondition { Binding = ViewModelBinding(path, mode), Value = value };

                // While the item's State equals the given value, the background is set to the
                // keyed resource. Because State holds one value at a time, at most one of these
                // triggers applies. A State with no trigger, such as InternalPaid, leaves the
                // stripe without a background.
                static DataTrigger StateColorTrigger(string state, string colorKey) => new DataTrigger(typeof(VerticalStackLayout))
                {
                    Binding = new Binding("State"),
                    Value = state,
                    Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource(colorKey) } }
                };

                // The text comes from the resource key rather than a literal, so it changes when
                // the resource changes.
                static Label ResourceLabel(string key)
                {
                    var label = new Label { FontAttributes = FontAttributes.Bold };
                    label.SetDynamicResource(Label.TextProperty, key);
                    return label;
                }

                // The optional format is applied to the bound value. For example, an Amount of
                // 1500000 with "{0:N0} FCFA" becomes "1,500,000 FCFA" under an en-US culture, with
                // no decimals; the group separator follows the current culture.
                static Label BoundLabel(string path, string stringFormat = null)
                {
                    var label = new Label { FontAttributes = FontAttributes.Bold };
                    label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
                    return label;
                }

                // The icon is drawn from a glyph in the MaterialOutlined font and tinted with the
                // ThemeGreenColor resource.
                static FontImageSource GreenIcon(string glyph)
                {
                    var icon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = glyph };
                    icon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeGreenColor");
                    return icon;
                }

                // Each button starts hidden. Its MultiTrigger sets IsVisible to true only while
                // every condition in visibleWhen holds, and it returns to hidden as soon as any
                // condition stops holding.
                static Button ActionButton(string textKey, int column, string glyph, BindingBase commandParameter, BindingBase command, params Condition[] visibleWhen)
                {
                    var button = new Button { IsVisible = false };
                    button.SetDynamicResource(Button.TextProperty, textKey);
                    Grid.SetColumn(button, column);
                    // The first value is used under the light theme and the second under the dark
                    // theme.
                    button.SetAppTheme<object>(VisualElement.BackgroundColorProperty, new DynamicResource("ThemeButtonColor"), new DynamicResource("ThemeBgColor"));
                    button.SetBinding(Button.CommandParameterProperty, commandParameter);
                    button.SetBinding(Button.CommandProperty, command);
                    button.ImageSource = GreenIcon(glyph);

                    var trigger = new MultiTrigger(typeof(Button))
                    {
                        Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                    };
                    foreach (var condition in visibleWhen)
                        trigger.Conditions.Add(condition);
                    button.Triggers.Add(trigger);
                    return button;
                }

                // A single medium label size is computed once and reused for both balance rows, so
                // their captions and values match.
                double mediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                var card = new Border
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };
                // The card background switches between a light and a dark resource with the app
                // theme.
                card.SetAppTheme<object>(VisualElement.BackgroundColorProperty, new DynamicResource("ThemePrimaryWhiteColor"), new DynamicResource("Gray900"));

                // The stripe has no children, so what shows of it is the background color its
                // State triggers set.
                var stateStripe = new VerticalStackLayout
                {
                    WidthRequest = 5,
                    Margin = new Thickness(0)
                };
                Grid.SetColumn(stateStripe, 0);
                // Pending and Created share the same color, so the stripe alone does not tell
                // those two states apart.
                stateStripe.Triggers.Add(StateColorTrigger("Pending", "ThemeButtonColor"));
                stateStripe.Triggers.Add(StateColorTrigger("Completed", "ThemeGreenColor"));
                stateStripe.Triggers.Add(StateColorTrigger("Validated", "ThemeMarronColor"));
                stateStripe.Triggers.Add(StateColorTrigger("Approved", "ThemeYellowColor"));
                stateStripe.Triggers.Add(StateColorTrigger("Created", "ThemeButtonColor"));
                stateStripe.Triggers.Add(StateColorTrigger("Processing", "ThemeBlueColor"));
                stateStripe.Triggers.Add(StateColorTrigger("Canceled", "ThemeRedColor"));

                var balanceCaption = ResourceLabel("AccountBalance");
                balanceCaption.FontSize = mediumSize;
                var balanceValue = BoundLabel("CurrentAccountBalance", "{0:N0} FCFA");
                balanceValue.SetDynamicResource(Label.TextColorProperty, "ThemeGreenColor");
                balanceValue.FontSize = mediumSize;

                var reservedCaption = ResourceLabel("ReservedAmount");
                reservedCaption.FontSize = mediumSize;
                var reservedValue = BoundLabel("CurrentAccountReservedAmount", "{0:N0} FCFA");
                reservedValue.FontSize = mediumSize;

                var amountValue = BoundLabel("Amount", "{0:N0} FCFA");
                amountValue.SetDynamicResource(Label.TextColorProperty, "ThemeOrangeColor");

                // The status icon is fixed and does not change with State; only the text label
                // beside it does.
                var statusIcon = new Image
                {
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    Source = GreenIcon("\uE86C")
                };

                // The panel is hidden by default. It is shown only for Approved items when the
                // view model's IsSupervisor matches, which are the same conditions under which the
                // Approved-state buttons appear.
                var sourceAccountPanel = new VerticalStackLayout
                {
                    Spacing = 10,
                    IsVisible = false,
                    Margin = new Thickness(0, 15, 0, 0)
                };
                sourceAccountPanel.Triggers.Add(new MultiTrigger(typeof(VerticalStackLayout))
                {
                    Conditions =
                    {
                        StateIs("Approved"),
                        ViewModelFlag("IsSupervisor", BindingMode.TwoWay, "true")
                    },
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                });
                // ItemsSource and SelectedItem are bound to the view model, not the item, so every
                // card's picker reflects one shared SelectedAccount. Each entry shows its
                // DisplayName.
                var accountPicker = new Picker { ItemDisplayBinding = new Binding("DisplayName") };
                accountPicker.SetBinding(Picker.ItemsSourceProperty, ViewModelBinding("Accounts"));
                accountPicker.SetBinding(Picker.SelectedItemProperty, ViewModelBinding("SelectedAccount"));
                sourceAccountPanel.Children.Add(ResourceLabel("SourceAccount"));
                sourceAccountPanel.Children.Add(new Border
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(0, 0, 0, 15),
                    Content = accountPicker
                });

                // The image source is bound per item and drawn 49 high, at most 376 wide.
                var stateFlowImage = new Image
                {
                    HorizontalOptions = LayoutOptions.Start,
                    HeightRequest = 49,
                    MaximumWidthRequest = 376
                };
                stateFlowImage.SetBinding(Image.SourceProperty, new Binding("StateFlowImage"));

                // The buttons share two equal columns. For each State, at most one button is set
                // up to appear in each column: Created gives Validate and Reject, Validated gives
                // Approve, Approved gives PayToClient and paytobgo, and InternalPaid gives
                // confirm. Overlapping buttons in a cell therefore never show together.
                var actions = new Grid
                {
                    Margin = new Thickness(5),
                    ColumnSpacing = 10,
                    ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) }
                };
                // The Validate and Reject buttons both pass the item's Id to their commands and
                // both appear only for Created items when IsSupervisor matches.
                actions.Children.Add(ActionButton("Validate", 0, "\uE86C", new Binding("Id"), ViewModelBinding("ValidatedCommand"),
                    StateIs("Created"), ViewModelFlag("IsSupervisor", BindingMode.TwoWay, "true")));
                actions.Children.Add(ActionButton("Reject", 1, "\uE5CD", new Binding("Id"), ViewModelBinding("RejectCommand"),
                    StateIs("Created"), ViewModelFlag("IsSupervisor", BindingMode.TwoWay, "true")));
                // Approve is the only button gated on IsManager instead of IsSupervisor.
                actions.Children.Add(ActionButton("Approve", 0, "\uE86C", new Binding("Id"), ViewModelBinding("ApproveCommand", BindingMode.TwoWay),
                    StateIs("Validated"), ViewModelFlag("IsManager", BindingMode.TwoWay, "true")));
                // PayToClient and confirm both invoke ConfirmPaymentCommand with the item's Id,
                // but they appear for different states and different role flags.
                actions.Children.Add(ActionButton("PayToClient", 0, "\uE86C", new Binding("Id"), ViewModelBinding("ConfirmPaymentCommand", BindingMode.TwoWay),
                    StateIs("Approved"), ViewModelFlag("IsSupervisor", BindingMode.TwoWay, "True")));
                // The "." path passes the whole withdrawal item as the command parameter, unlike
                // the other buttons, which pass only Id.
                actions.Children.Add(ActionButton("paytobgo", 1, "\uE86C", new Binding("."), ViewModelBinding("ProcessInternalPayment"),
                    StateIs("Approved"), ViewModelFlag("IsSupervisor", BindingMode.Default, "true")));
                actions.Children.Add(ActionButton("confirm", 0, "\uE86C", new Binding("Id"), ViewModelBinding("ConfirmPaymentCommand"),
                    StateIs("InternalPaid"), ViewModelFlag("IsBgo", BindingMode.TwoWay, "true")));

                // Rows are added top to bottom in display order, ending with the optional account
                // panel, the flow image and the button grid.
                var details = new VerticalStackLayout();
                Grid.SetColumn(details, 0);
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { balanceCaption, balanceValue } });
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { reservedCaption, reservedValue } });
                // The dotted paths read DisplayName from objects nested in the item.
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { ResourceLabel("Client"), BoundLabel("Client.DisplayName") } });
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { ResourceLabel("account"), BoundLabel("Account.DisplayName") } });
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { ResourceLabel("Employee"), BoundLabel("Employee.DisplayName") } });
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { ResourceLabel("amount"), amountValue } });
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { ResourceLabel("status"), BoundLabel("State"), statusIcon } });
                // CreatedAt has no format string, so it is shown with the value's default text
                // form.
                details.Children.Add(new HorizontalStackLayout { Spacing = 10, Children = { ResourceLabel("createdon"), BoundLabel("CreatedAt") } });
                details.Children.Add(sourceAccountPanel);
                details.Children.Add(stateFlowImage);
                details.Children.Add(actions);

                // A single star column with 10 padding wraps the details so they fill the space
                // beside the stripe.
                var body = new Grid
                {
                    Padding = new Thickness(10),
                    ColumnDefinitions = { new ColumnDefinition(GridLength.Star) }
                };
                body.Children.Add(details);

                // The stripe and the body are placed side by side, with the stripe first so it
                // sits on the left edge of the card.
                card.Content = new HorizontalStackLayout { Children = { stateStripe, body } };
                return card;
            }
        }
    }
}
