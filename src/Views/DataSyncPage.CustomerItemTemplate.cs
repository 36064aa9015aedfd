/*
 * Builds in code the view for one customer card: a Border holding a two-row grid with a state
 * colour bar, avatar, detail labels and a row of action buttons. Item values bind to the card's
 * own binding context. Commands bind to an ancestor CustomerListViewModel through a relative
 * source. The helper methods at the end supply theme-aware backgrounds, font-glyph icons and
 * State-driven triggers that show or hide the buttons.
 */
using QUAVERIX.ViewsModels;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;

namespace QUAVERIX.Views;

public partial class DataSyncPage : ContentPage
{
	/// <summary>
	/// Each call builds a new template instance and a fresh card, so no views are shared between
	/// items.
	/// </summary>
	private static object CreateCustomerItem() => new CustomerItemTemplate().LoadDataTemplate();

	private sealed partial class CustomerItemTemplate
	{
		internal object LoadDataTemplate()
		{
			var card = new Border
			{
				Padding = new Thickness(0)
			};
			SetThemeBackground(card, "ThemePrimaryWhiteColor", "Gray900");

			var tap = new TapGestureRecognizer
			{
				NumberOfTapsRequired = 1
			};
			// The command comes from the ancestor view model, while the "." parameter passes the
			// whole customer item to it.
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewDetailsCommand", source: CreateViewModelSource()));
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			card.GestureRecognizers.Add(tap);

			var grid = new Grid
			{
				Padding = new Thickness(10, 0),
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star)
				},
				RowDefinitions =
				{
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Star)
				}
			};

			// At 10 wide with a -10 horizontal margin, the bar shifts left into the grid's 10-unit
			// side padding, so it forms a coloured edge on the card.
			var stateBar = new VerticalStackLayout
			{
				WidthRequest = 10,
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(-10, 0)
			};
			Grid.SetColumn(stateBar, 0);
			Grid.SetRow(stateBar, 0);
			// It spans both rows and shares column 0 with the avatar, so the two overlap.
			Grid.SetRowSpan(stateBar, 2);
			stateBar.SetBinding(VisualElement.BackgroundColorProperty, new Binding("StateTextColor"));
			grid.Children.Add(stateBar);

			var avatar = new AvatarView
			{
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(5, 0),
				ImageSource = ImageSource.FromFile("pic_man.png"),
				WidthRequest = 100,
				HeightRequest = 100
			};
			Grid.SetRow(avatar, 0);
			Grid.SetColumn(avatar, 0);
			grid.Children.Add(avatar);

			var details = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Margin = new Thickness(5),
				Spacing = 10
			};
			Grid.SetColumn(details, 1);
			Grid.SetRow(details, 0);

			var clientNoLabel = new Label
			{
				FontAttributes = FontAttributes.Bold
			};
			clientNoLabel.SetBinding(Label.TextProperty, new Binding("ClientNo"));
			clientNoLabel.SetBinding(Label.TextColorProperty, new Binding("StatusColor"));
			details.Children.Add(new HorizontalStackLayout
			{
				Children = { clientNoLabel }
			});

			var nameLabel = new Label
			{
				FontAttributes = FontAttributes.Bold
			};
			nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
			nameLabel.SetBinding(Label.TextColorProperty, new Binding("StatusColor"));
			details.Children.Add(nameLabel);

			var phoneLabel = new Label
			{
				FontAttributes = FontAttributes.Bold
			};
			phoneLabel.SetBinding(Label.TextProperty, new Binding("Phone"));
			details.Children.Add(phoneLabel);

			var addressLabel = new Label();
			addressLabel.SetBinding(Label.TextProperty, new Binding("Address"));
			details.Children.Add(addressLabel);

			grid.Children.Add(details);

			// The action row sits under the avatar and the details by spanning columns 0 and 1 of
			// row 1.
			var actions = new HorizontalStackLayout();
			Grid.SetColumn(actions, 0);
			Grid.SetColumnSpan(actions, 2);
			Grid.SetRow(actions, 1);

			// Buttons are visible by default, so this one hides only when State is "Locked" or
			// "Created".
			var cashCollectButton = new Button
			{
				Margin = new Thickness(5),
				FontAttributes = FontAttributes.Bold,
				ImageSource = CreateIcon("\ue263"),
				Triggers =
				{
					CreateStateTrigger("Locked", false),
					CreateStateTrigger("Created", false)
				}
			};
			SetThemeBackground(cashCollectButton, "ThemeButtonColor", "ThemeBgColor");
			cashCollectButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			cashCollectButton.SetBinding(Button.CommandProperty, new Binding("CashCollectCommand", source: CreateViewModelSource()));
			actions.Children.Add(cashCollectButton);

			// A State of "Active" hides this button and "Locked" shows it. The "Created" trigger
			// has no setter, so a created item keeps the default visibility.
			var activateButton = new Button
			{
				Margin = new Thickness(5),
				FontAttributes = FontAttributes.Bold,
				ImageSource = CreateIcon("\ue86c"),
				Triggers =
				{
					CreateStateTrigger("Active", false),
					CreateStateTrigger("Locked", true),
					CreateStateTrigger("Created", null)
				}
			};
			SetThemeBackground(activateButton, "ThemeButtonColor", "ThemeBgColor");
			// Only the item's Id is passed here, not the whole item as the other buttons do.
			activateButton.SetBinding(Button.CommandParameterProperty, new Binding("Id"));
			activateButton.SetBinding(Button.CommandProperty, new Binding("ActivateCommand", source: CreateViewModelSource()));
			actions.Children.Add(activateButton);

			// Hidden by default, so it appears only while State equals "Active".
			var withdrawalButton = new Button
			{
				Margin = new Thickness(5),
				IsVisible = false,
				FontAttributes = FontAttributes.Bold,
				ImageSource = CreateIcon("\uf090"),
				Triggers =
				{
					CreateStateTrigger("Active", true)
				}
			};
			SetThemeBackground(withdrawalButton, "ThemeButtonColor", "ThemeBgColor");
			withdrawalButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			withdrawalButton.SetBinding(Button.CommandProperty, new Binding("WithdrawalCommand", source: CreateViewModelSource()));
			actions.Children.Add(withdrawalButton);

			grid.Children.Add(actions);

			card.Content = grid;
			return card;
		}

		/// <summary>
		/// No service provider is passed. Because AncestorType is not an Element, the resulting
		/// source looks upward for the nearest ancestor whose BindingContext is a
		/// CustomerListViewModel.
		/// </summary>
		private static RelativeBindingSource CreateViewModelSource()
		{
			var relativeSource = new RelativeSourceExtension
			{
				AncestorType = typeof(CustomerListViewModel)
			};
			return ((IMarkupExtension<RelativeBindingSource>)relativeSource).ProvideValue(null);
		}

		/// <summary>
		/// AppThemeBindingExtension needs an IProvideValueTarget to know which property it feeds,
		/// so one wrapping the target and BackgroundColorProperty is supplied. For example, the
		/// card gets the ThemePrimaryWhiteColor resource in light theme and Gray900 in dark theme.
		/// Because both are dynamic resources, the colour follows theme and resource changes.
		/// </summary>
		private static void SetThemeBackground(VisualElement target, string lightKey, string darkKey)
		{
			var themeBinding = new AppThemeBindingExtension
			{
				Light = new DynamicResource(lightKey),
				Dark = new DynamicResource(darkKey)
			};
			var services = new XamlServiceProvider();
			services.Add(typeof(IProvideValueTarget), new ValueTargetProvider(target, VisualElement.BackgroundColorProperty));
			target.SetBinding(VisualElement.BackgroundColorProperty, ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(services));
		}

		private static FontImageSource CreateIcon(string glyph)
		{
			var icon = new FontImageSource
			{
				FontFamily = "MaterialOutlined",
				Glyph = glyph
			};
			// The colour is a dynamic resource, so the icon follows later changes to
			// ThemeGreenColor.
			icon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeGreenColor");
			return icon;
		}

		/// <summary>
		/// The trigger fires when the item's State equals the given string. A null isVisible adds
		/// no setter, producing a trigger that changes nothing.
		/// </summary>
		private static DataTrigger CreateStateTrigger(string state, bool? isVisible)
		{
			var trigger = new DataTrigger(typeof(Button))
			{
				Binding = new Binding("State"),
				Value = state
			};
			if (isVisible.HasValue)
			{
				trigger.Setters.Add(new Setter
				{
					Property = VisualElement.IsVisibleProperty,
					Value = isVisible.Value
				});
			}
			return trigger;
		}
	}
}
