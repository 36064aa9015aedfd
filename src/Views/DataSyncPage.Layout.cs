/*
 * Builds the sync page in code, with controls bound to a newly created view model.
 */
using QUAVERIX.MaterialDesign;
using QUAVERIX.ViewsModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace QUAVERIX.Views
{
    public partial class DataSyncPage : ContentPage
    {
        private void InitializeComponent()
        {
            SetDynamicResource(Page.TitleProperty, "DataSync");
            BindingContext = new DataSyncViewModel();

            var content = new VerticalStackLayout();

            var pendingLabel = new Label();
            pendingLabel.SetDynamicResource(Label.TextProperty, "Pending");
            pendingLabel.SetDynamicResource(Label.TextColorProperty, "ThemeGreenColor");
            pendingLabel.FontAttributes = FontAttributes.Bold;
            pendingLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            pendingLabel.HorizontalOptions = LayoutOptions.Center;

            var balanceLabel = new Label();
            balanceLabel.SetBinding(Label.TextProperty, new Binding("Balance", BindingMode.TwoWay, stringFormat: " {0:N0} FCFA"));
            balanceLabel.SetDynamicResource(Label.TextColorProperty, "ThemeGreenColor");
            balanceLabel.FontAttributes = FontAttributes.Bold;
            balanceLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            balanceLabel.HorizontalOptions = LayoutOptions.Center;

            var balanceRow = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center };
            balanceRow.Children.Add(pendingLabel);
            balanceRow.Children.Add(balanceLabel);

            var balanceBorder = new Border { StrokeThickness = 1, Content = balanceRow };
            content.Children.Add(balanceBorder);

            var optionsGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star))
            };

            var changeDateColumn = new VerticalStackLayout { Margin = new Thickness(5) };
            var changeDateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            changeDateLabel.SetDynamicResource(Label.TextProperty, "ChangeAccountingDate");
            changeDateLabel.Margin = new Thickness(0);
            changeDateColumn.Children.Add(changeDateLabel);

            var changeDateCheckBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
            changeDateCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("ChangeAccountingDate", BindingMode.TwoWay));
            changeDateColumn.Children.Add(changeDateCheckBox);
            optionsGrid.Children.Add(changeDateColumn);

            var accountingDateColumn = new VerticalStackLayout { Margin = new Thickness(10, 10, 10, 5) };
            Grid.SetColumn(accountingDateColumn, 1);
            var accountingDateLabel = new Label();
            accountingDateLabel.SetDynamicResource(Label.TextProperty, "AccountingDate");
            accountingDateLabel.FontAttributes = FontAttributes.Bold;
            accountingDateColumn.Children.Add(accountingDateLabel);

            var accountingDatePicker = new DatePicker();
            accountingDatePicker.SetBinding(DatePicker.DateProperty, new Binding("AccountingDate", BindingMode.TwoWay));
            accountingDatePicker.VerticalOptions = LayoutOptions.Center;
            accountingDateColumn.Children.Add(accountingDatePicker);
            optionsGrid.Children.Add(accountingDateColumn);

            var currencyColumn = new VerticalStackLayout { Margin = new Thickness(10, 10, 10, 5) };
            Grid.SetColumn(currencyColumn, 2);
            var currencyLabel = new Label();
            currencyLabel.SetDynamicResource(Label.TextProperty, "currency");
            currencyLabel.FontAttributes = FontAttributes.Bold;
            currencyColumn.Children.Add(currencyLabel);

            var currencyPicker = new Picker();
            currencyPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Currencies"));
            currencyPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedCurrency", BindingMode.TwoWay));
            currencyPicker.ItemDisplayBinding = new Binding("DisplayName");
            currencyColumn.Children.Add(currencyPicker);
            optionsGrid.Children.Add(currencyColumn);

            content.Children.Add(optionsGrid);

            var actionsGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star)),
                RowSpacing = 10,
                ColumnSpacing = 5,
                Margin = new Thickness(5)
            };

            var customersButton = new Button { FontAttributes = FontAttributes.Bold };
            Grid.SetColumn(customersButton, 0);
            customersButton.SetBinding(Button.TextProperty, new Binding("Customers.Count", stringFormat: "Customers({0})"));
            customersButton.SetBinding(Button.CommandProperty, new Binding("CustomerLoadCommand"));
            customersButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeButtonColor");
            var customersIcon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = "\uE7FB" };
            customersIcon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeGreenColor");
            customersButton.ImageSource = customersIcon;
            actionsGrid.Children.Add(customersButton);

            var transactionsButton = new Button { FontAttributes = FontAttributes.Bold };
            Grid.SetColumn(transactionsButton, 1);
            transactionsButton.SetBinding(Button.TextProperty, new Binding("Transactions.Count", stringFormat: "Transactions({0})"));
            transactionsButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeButtonColor");
            transactionsButton.SetBinding(Button.CommandProperty, new Binding("TransactionsLoadCommand"));
            var transactionsIcon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = "\uE57D" };
            transactionsIcon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeGreenColor");
            transactionsButton.ImageSource = transactionsIcon;
            actionsGrid.Children.Add(transactionsButton);

            var syncButton = new Button();
            Grid.SetColumn(syncButton, 0);
            Grid.SetRow(syncButton, 1);
            Grid.SetColumnSpan(syncButton, 2);
            syncButton.SetBinding(Button.CommandProperty, new Binding("SyncDataCommand"));
            syncButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeButtonColor");
            var syncIcon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = MaterialOutlined.sync };
            syncIcon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeYellowColor");
            syncButton.ImageSource = syncIcon;
            actionsGrid.Children.Add(syncButton);

            content.Children.Add(actionsGrid);

            var operationLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(5)
            };
            operationLabel.SetBinding(Label.TextProperty, new Binding("CurrentOperation", BindingMode.TwoWay));
            operationLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            operationLabel.Margin = new Thickness(5);
            content.Children.Add(operationLabel);

            var busyIndicator = new ActivityIndicator();
            Grid.SetRow(busyIndicator, 3);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            busyIndicator.Margin = new Thickness(10);
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            content.Children.Add(busyIndicator);

            var customersHeader = new Label { HorizontalOptions = LayoutOptions.Center };
            customersHeader.SetDynamicResource(Label.TextProperty, "customers");
            customersHeader.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            customersHeader.Margin = new Thickness(5);
            content.Children.Add(customersHeader);

            var customersSeparator = new BoxView { HeightRequest = 2 };
            customersSeparator.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeGreenColor");
            content.Children.Add(customersSeparator);

            var customersList = new CollectionView();
            customersList.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowCustomers"));
            customersList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Customers", BindingMode.TwoWay));
            customersList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 3 };
            customersList.ItemTemplate = new DataTemplate(CreateCustomerItem);
            content.Children.Add(customersList);

            var transactionsHeader = new Label { HorizontalOptions = LayoutOptions.Center };
            transactionsHeader.SetDynamicResource(Label.TextProperty, "transactions");
            transactionsHeader.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            transactionsHeader.Margin = new Thickness(5);
            content.Children.Add(transactionsHeader);

            var transactionsSeparator = new BoxView { HeightRequest = 2 };
            transactionsSeparator.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeGreenColor");
            content.Children.Add(transactionsSeparator);

            var transactionsList = new CollectionView();
            transactionsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Transactions"));
            transactionsList.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 2 };
            transactionsList.ItemTemplate = new DataTemplate(CreateTransactionItem);
            content.Children.Add(transactionsList);

            Content = new ScrollView { Content = content };
        }
    }
}
