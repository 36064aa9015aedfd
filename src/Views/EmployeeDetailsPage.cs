/*
 * Builds an employee details screen entirely in code and binds every control to an
 * EmployeeDetailsViewModel created during construction. The constructor first builds the control
 * tree, then passes the optional id to that view model. Each time the page appears, it runs the
 * view model's LoadCommand. The contact and document lists create their rows through template
 * factories, and two helpers read resources and attach theme-dependent colours.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;
using QUAVERIX.MaterialDesign;
using QUAVERIX.ViewsModels;
using QUAVERIX.Helpers;
namespace QUAVERIX.Views
{
    public partial class EmployeeDetailsPage : ContentPage
    {
        /// <summary>
        /// Shows the given employee; with no id, the signed-in user's own record (my profile).
        /// </summary>
        public EmployeeDetailsPage(Guid? employeeId = null)
        {
            // InitializeComponent must run first because it creates the view model; before that,
            // BindingContext is null and the cast-then-assign throws.
            InitializeComponent();
            ((EmployeeDetailsViewModel)BindingContext).EmployeeId = employeeId;
        }

        protected override void OnAppearing()
        {
            // Loading happens on every appearance, not just the first, so the displayed record is
            // fetched again whenever the page is shown.
            base.OnAppearing();
            ((EmployeeDetailsViewModel)BindingContext).LoadCommand.Execute(null);
        }

        private void InitializeComponent()
        {
            SetDynamicResource(TitleProperty, "employeedetails");
            BindingContext = new EmployeeDetailsViewModel();

            var content = new VerticalStackLayout();

            // State colour bar
            var stateBar = new BoxView { HeightRequest = 10, HorizontalOptions = LayoutOptions.Fill };
            stateBar.SetBinding(BoxView.ColorProperty, new Binding("CurrentEmployee.StateTextColor", BindingMode.OneWay));
            content.Children.Add(stateBar);

            // Header: photo and identity
            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                },
                Margin = new Thickness(0, 10),
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.Start,
            };

            var photo = new AvatarView
            {
                Margin = new Thickness(10, 0),
                WidthRequest = 150,
                HeightRequest = 150,
                ImageSource = ImageSource.FromFile("pic_man.png"),
            };
            header.Children.Add(photo);

            var identity = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(identity, 0);
            Grid.SetColumn(identity, 1);

            var employeeNoLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(0, 0, 10, 0),
            };
            employeeNoLabel.SetDynamicResource(Label.TextColorProperty, "ThemeGreenColor");
            employeeNoLabel.SetBinding(Label.TextProperty, new Binding("CurrentEmployee.EmployeeNo"));
            identity.Children.Add(employeeNoLabel);

            var nameRow = new HorizontalStackLayout();

            var titleLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(0, 0, 10, 0),
            };
            titleLabel.SetBinding(Label.TextColorProperty, new Binding("CurrentEmployee.StateTextColor", BindingMode.OneWay));
            titleLabel.SetBinding(Label.TextProperty, new Binding("CurrentEmployee.Title"));
            nameRow.Children.Add(titleLabel);

            var lastNameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            lastNameLabel.SetBinding(Label.TextColorProperty, new Binding("CurrentEmployee.StateTextColor", BindingMode.OneWay));
            lastNameLabel.SetBinding(Label.TextProperty, new Binding("CurrentEmployee.LastName"));
            nameRow.Children.Add(lastNameLabel);

            identity.Children.Add(nameRow);

            var firstNameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };
            firstNameLabel.SetBinding(Label.TextProperty, new Binding("CurrentEmployee.FirstName"));
            identity.Children.Add(firstNameLabel);

            var activationLabel = new Label { Text = "Desactivate/Activate" };
            identity.Children.Add(activationLabel);

            var stateRow = new HorizontalStackLayout();

            var stateLabel = new Label
            {
                FontAttributes = FontAttributes.Italic,
                Margin = new Thickness(5, 10, 10, 0),
            };
            stateLabel.SetBinding(Label.TextProperty, new Binding("CurrentEmployee.State", BindingMode.OneWay));
            stateLabel.SetBinding(Label.TextColorProperty, new Binding("CurrentEmployee.StateTextColor"));
            stateRow.Children.Add(stateLabel);

            var activationSwitch = new Switch();
            activationSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsActivated"));
            activationSwitch.SetDynamicResource(Switch.ThumbColorProperty, "ThemeGreenColor");
            stateRow.Children.Add(activationSwitch);

            identity.Children.Add(stateRow);
            header.Children.Add(identity);
            content.Children.Add(header);

            // Identification
            var identificationBorder = new Border { Margin = new Thickness(5), Padding = new Thickness(3) };
            var identificationStack = new VerticalStackLayout();

            var identificationLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(15, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = "Identification",
            };
            identificationStack.Children.Add(identificationLabel);

            var identificationGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(GridLength.Star),
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                },
                HorizontalOptions = LayoutOptions.Start,
            };

            var cardSpecimen = new AvatarView
            {
                ImageSource = ImageSource.FromFile("idcard_specimen_face.png"),
                WidthRequest = 400,
                HeightRequest = 200,
            };
            Grid.SetColumn(cardSpecimen, 0);
            identificationGrid.Children.Add(cardSpecimen);

            var attachScansButton = new Button
            {
                Margin = new Thickness(5),
                FontAttributes = FontAttributes.Bold,
            };
            Grid.SetRow(attachScansButton, 1);
            Grid.SetColumn(attachScansButton, 0);
            attachScansButton.SetDynamicResource(Button.TextProperty, "attachscans");
            SetAppThemeResource(attachScansButton, VisualElement.BackgroundColorProperty, "ThemeButtonColor", "ThemeBgColor");
            attachScansButton.SetBinding(Button.CommandProperty, new Binding("AttachScanCommand"));
            attachScansButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("Cardexist"),
                Value = "true",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } },
            });
            attachScansButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("Cardexist"),
                Value = "false",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } },
            });
            var attachScansIcon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = "\uE329" };
            attachScansIcon.SetValue(FontImageSource.ColorProperty, GetStaticResource("ThemeGreenColor"));
            attachScansButton.ImageSource = attachScansIcon;
            identificationGrid.Children.Add(attachScansButton);

            var createCardButton = new Button { FontAttributes = FontAttributes.Bold };
            Grid.SetRow(createCardButton, 1);
            Grid.SetColumn(createCardButton, 0);
            createCardButton.SetDynamicResource(Button.TextProperty, "createcard");
            SetAppThemeResource(createCardButton, VisualElement.BackgroundColorProperty, "ThemeButtonColor", "ThemeBgColor");
            createCardButton.SetBinding(Button.CommandProperty, new Binding("CreateCardCommand"));
            createCardButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("Cardexist"),
                Value = "true",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } },
            });
            createCardButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("Cardexist"),
                Value = "false",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } },
            });
            var createCardIcon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = "\uE150" };
            createCardIcon.SetValue(FontImageSource.ColorProperty, GetStaticResource("ThemeGreenColor"));
            createCardButton.ImageSource = createCardIcon;
            identificationGrid.Children.Add(createCardButton);

            identificationStack.Children.Add(identificationGrid);
            identificationBorder.Content = identificationStack;
            content.Children.Add(identificationBorder);

            // Editable details
            var detailsStack = new VerticalStackLayout { Margin = new Thickness(10) };
            SetAppThemeResource(detailsStack, VisualElement.BackgroundColorProperty, "ThemeBgColor", "Gray950");

            // General informations
            var generalBorder = new Border { Padding = new Thickness(10), Margin = new Thickness(5) };
            var generalStack = new VerticalStackLayout();

            var generalTitle = new Label { FontAttributes = FontAttributes.Bold };
            generalTitle.SetDynamicResource(Label.TextProperty, "GeneralInformations");
            generalStack.Children.Add(generalTitle);
            generalStack.Children.Add(new BoxView { Color = Colors.Gray, HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill });

            var phoneLabel = new Label { Margin = new Thickness(0, 0, 0, 5) };
            phoneLabel.SetDynamicResource(Label.TextProperty, "phonenumber");
            generalStack.Children.Add(phoneLabel);

            var phoneBorder = new Border { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 5) };
            var phoneEntry = new CustomEntry { VerticalOptions = LayoutOptions.Center, Keyboard = Keyboard.Telephone };
            phoneEntry.SetValue(CustomEntry.NoUnderlineProperty, true);
            phoneEntry.SetBinding(Entry.TextProperty, new Binding("CurrentEmployee.Phone", BindingMode.TwoWay));
            phoneEntry.SetDynamicResource(Entry.PlaceholderProperty, "PhoneNumberPlaceHolder");
            phoneBorder.Content = phoneEntry;
            generalStack.Children.Add(phoneBorder);

            var countryLabel = new Label { Margin = new Thickness(0, 0, 0, 5) };
            countryLabel.SetDynamicResource(Label.TextProperty, "country");
            generalStack.Children.Add(countryLabel);

            var countryBorder = new Border { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 5) };
            var countryPicker = new Picker { ItemDisplayBinding = new Binding("DisplayName") };
            countryPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("Countries"));
            countryPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedCountry", BindingMode.TwoWay));
            countryBorder.Content = countryPicker;
            generalStack.Children.Add(countryBorder);

            var addressLabel = new Label { Margin = new Thickness(0, 0, 0, 5) };
            addressLabel.SetDynamicResource(Label.TextProperty, "address");
            generalStack.Children.Add(addressLabel);

            var addressBorder = new Border { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 5) };
            var addressEntry = new CustomEntry { VerticalOptions = LayoutOptions.Center };
            addressEntry.SetValue(CustomEntry.NoUnderlineProperty, true);
            addressEntry.SetBinding(Entry.TextProperty, new Binding("CurrentEmployee.Address", BindingMode.TwoWay));
            addressEntry.SetDynamicResource(Entry.PlaceholderProperty, "AddressPlaceHolder");
            addressBorder.Content = addressEntry;
            generalStack.Children.Add(addressBorder);

            var emailLabel = new Label { Margin = new Thickness(0, 0, 0, 5) };
            emailLabel.SetDynamicResource(Label.TextProperty, "email");
            generalStack.Children.Add(emailLabel);

            var emailBorder = new Border { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 5) };
            var emailEntry = new CustomEntry { VerticalOptions = LayoutOptions.Center, Keyboard = Keyboard.Email };
            emailEntry.SetValue(CustomEntry.NoUnderlineProperty, true);
            emailEntry.SetBinding(Entry.TextProperty, new Binding("CurrentEmployee.Email", BindingMode.TwoWay));
            emailEntry.SetDynamicResource(Entry.PlaceholderProperty, "EmailPlaceHolder");
            emailBorder.Content = emailEntry;
            generalStack.Children.Add(emailBorder);

            generalBorder.Content = generalStack;
            detailsStack.Children.Add(generalBorder);

            // Personal informations
            var personalBorder = new Border { Padding = new Thickness(10), Margin = new Thickness(5) };
            var personalStack = new VerticalStackLayout();

            var personalTitle = new Label { FontAttributes = FontAttributes.Bold };
            personalTitle.SetDynamicResource(Label.TextProperty, "PersonalInformations");
            personalStack.Children.Add(personalTitle);
            personalStack.Children.Add(new BoxView { Color = Colors.Gray, HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill });

            var firstNameCaption = new Label { Margin = new Thickness(0, 0, 0, 5) };
            firstNameCaption.SetDynamicResource(Label.TextProperty, "firstname");
            personalStack.Children.Add(firstNameCaption);

            var firstNameBorder = new Border { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 5) };
            var firstNameEntry = new CustomEntry { VerticalOptions = LayoutOptions.Center };
            firstNameEntry.SetValue(CustomEntry.NoUnderlineProperty, true);
            firstNameEntry.SetBinding(Entry.TextProperty, new Binding("CurrentEmployee.FirstName", BindingMode.TwoWay));
            firstNameEntry.SetDynamicResource(Entry.PlaceholderProperty, "FirstnamePlaceHolder");
            firstNameBorder.Content = firstNameEntry;
            personalStack.Children.Add(firstNameBorder);

            var lastNameCaption = new Label { Margin = new Thickness(0, 0, 0, 5) };
            lastNameCaption.SetDynamicResource(Label.TextProperty, "lastname");
            personalStack.Children.Add(lastNameCaption);

            var lastNameBorder = new Border { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 5) };
            var lastNameEntry = new CustomEntry { VerticalOptions = LayoutOptions.Center };
            lastNameEntry.SetValue(CustomEntry.NoUnderlineProperty, true);
            lastNameEntry.SetBinding(Entry.TextProperty, new Binding("CurrentEmployee.LastName", BindingMode.TwoWay));
            lastNameEntry.SetDynamicResource(Entry.PlaceholderProperty, "LastNamePlaceHolder");
            lastNameBorder.Content = lastNameEntry;
            personalStack.Children.Add(lastNameBorder);

            var birthDateCaption = new Label { Margin = new Thickness(0, 0, 0, 5) };
            birthDateCaption.SetDynamicResource(Label.TextProperty, "birthdate");
            personalStack.Children.Add(birthDateCaption);

            var birthDatePicker = new DatePicker
            {
                MinimumDate = new DateTime(1900, 1, 1),
                VerticalOptions = LayoutOptions.Center,
            };
            birthDatePicker.SetBinding(DatePicker.DateProperty, new Binding("CurrentEmployee.Dob", BindingMode.TwoWay));
            personalStack.Children.Add(birthDatePicker);

            var genderCaption = new Label { Margin = new Thickness(0, 0, 0, 5) };
            genderCaption.SetDynamicResource(Label.TextProperty, "Gender");
            personalStack.Children.Add(genderCaption);

            var genderRow = new HorizontalStackLayout();

            var maleRadio = new RadioButton();
            maleRadio.SetDynamicResource(RadioButton.ContentProperty, "GenderMale");
            maleRadio.SetBinding(RadioButton.IsCheckedProperty, new Binding("IsMale", BindingMode.TwoWay));
            genderRow.Children.Add(maleRadio);

            var femaleRadio = new RadioButton();
            femaleRadio.SetDynamicResource(RadioButton.ContentProperty, "GenderFemale");
            femaleRadio.SetBinding(RadioButton.IsCheckedProperty, new Binding("IsFemale", BindingMode.TwoWay));
            genderRow.Children.Add(femaleRadio);

            personalStack.Children.Add(genderRow);
            personalBorder.Content = personalStack;
            detailsStack.Children.Add(personalBorder);

            // System informations
            var systemBorder = new Border { Padding = new Thickness(10), Margin = new Thickness(5) };
            var systemStack = new VerticalStackLayout();

            var systemTitle = new Label { FontAttributes = FontAttributes.Bold };
            systemTitle.SetDynamicResource(Label.TextProperty, "SystemInformations");
            systemStack.Children.Add(systemTitle);
            systemStack.Children.Add(new BoxView { Color = Colors.Gray, HeightRequest = 2, HorizontalOptions = LayoutOptions.Fill });

            var createdOnCaption = new Label { Margin = new Thickness(0, 0, 0, 5) };
            createdOnCaption.SetDynamicResource(Label.TextProperty, "createdon");
            systemStack.Children.Add(createdOnCaption);

            var createdOnBorder = new Border { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 5) };
            var createdOnEntry = new CustomEntry { IsEnabled = false, VerticalOptions = LayoutOptions.Center };
            createdOnEntry.SetValue(CustomEntry.NoUnderlineProperty, true);
            createdOnEntry.SetBinding(Entry.TextProperty, new Binding("CurrentEmployee.CreatedAt", BindingMode.OneWay));
            createdOnEntry.SetDynamicResource(Entry.PlaceholderProperty, "createdon");
            createdOnBorder.Content = createdOnEntry;
            systemStack.Children.Add(createdOnBorder);

            systemBorder.Content = systemStack;
            detailsStack.Children.Add(systemBorder);

            var busyIndicator = new ActivityIndicator
            {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            Grid.SetRowSpan(busyIndicator, 3);
            detailsStack.Children.Add(busyIndicator);

            var updateButton = new Button
            {
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(5),
            };
            updateButton.SetDynamicResource(Button.TextProperty, "update");
            updateButton.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("ThemeGreenColor"));
            updateButton.SetBinding(Button.CommandProperty, new Binding("UpdateEmployeeCommand"));
            updateButton.ImageSource = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = "\uE86C" };
            detailsStack.Children.Add(updateButton);

            content.Children.Add(detailsStack);

            // Contacts
            var contactsBorder = new Border { StrokeThickness = 1, Margin = new Thickness(5) };
            var contactsStack = new VerticalStackLayout
            {
                Margin = new Thickness(15, 0, 15, 15),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            Grid.SetRow(contactsStack, 4);

            var contactsHeader = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                },
            };

            var contactsTitle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(15),
            };
            contactsTitle.SetDynamicResource(Label.TextProperty, "MyContacts");
            contactsHeader.Children.Add(contactsTitle);

            var addContactButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(5),
            };
            Grid.SetColumn(addContactButton, 1);
            addContactButton.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("ThemeGreenColor"));
            addContactButton.SetBinding(Button.CommandProperty, new Binding("CreateContactCommand"));
            var addContactIcon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = MaterialOutlined.add };
            addContactIcon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeButtonColor");
            addContactButton.ImageSource = addContactIcon;
            contactsHeader.Children.Add(addContactButton);

            contactsStack.Children.Add(contactsHeader);

            var contactsList = new CollectionView
            {
                FlowDirection = FlowDirection.LeftToRight,
                ItemTemplate = new DataTemplate(LoadContactTemplate),
            };
            contactsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Contacts", BindingMode.OneWay));
            contactsStack.Children.Add(contactsList);

            contactsBorder.Content = contactsStack;
            content.Children.Add(contactsBorder);

            // Documents
            var documentsBorder = new Border { StrokeThickness = 1, Margin = new Thickness(5) };
            var documentsStack = new VerticalStackLayout
            {
                Margin = new Thickness(15, 0, 15, 15),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            Grid.SetRow(documentsStack, 4);

            var documentsHeader = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                },
            };

            var documentsTitle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(15),
            };
            documentsTitle.SetDynamicResource(Label.TextProperty, "MyDocuments");
            documentsHeader.Children.Add(documentsTitle);

            var addDocumentButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(5),
            };
            Grid.SetColumn(addDocumentButton, 1);
            addDocumentButton.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("ThemeGreenColor"));
            addDocumentButton.SetBinding(Button.CommandProperty, new Binding("CreateDocumentCommand"));
            var addDocumentIcon = new FontImageSource { FontFamily = "MaterialOutlined", Glyph = MaterialOutlined.add };
            addDocumentIcon.SetDynamicResource(FontImageSource.ColorProperty, "ThemeButtonColor");
            addDocumentButton.ImageSource = addDocumentIcon;
            documentsHeader.Children.Add(addDocumentButton);

            documentsStack.Children.Add(documentsHeader);

            var documentsList = new CollectionView
            {
                FlowDirection = FlowDirection.LeftToRight,
                ItemTemplate = new DataTemplate(LoadDocumentTemplate),
            };
            documentsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("MyDocuments", BindingMode.OneWay));
            documentsStack.Children.Add(documentsList);

            documentsBorder.Content = documentsStack;
            content.Children.Add(documentsBorder);

            Content = new ScrollView { Content = content };
        }

        /// <summary>
        /// Called by the DataTemplate for each realized item; the bindings resolve against that
        /// item, not the page's view model.
        /// </summary>
        static object LoadContactTemplate()
        {
            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, new Binding("DisplayName"));
            var kind = new Label { FontAttributes = FontAttributes.Italic };
            kind.SetBinding(Label.TextProperty, new Binding("Kind"));
            return new VerticalStackLayout { Padding = new Thickness(5), Children = { name, kind } };
        }

        static object LoadDocumentTemplate()
        {
            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, new Binding("DisplayName"));
            var type = new Label { FontAttributes = FontAttributes.Italic };
            type.SetBinding(Label.TextProperty, new Binding("DocumentType"));
            return new VerticalStackLayout { Padding = new Thickness(5), Children = { name, type } };
        }

        /// <summary>
        /// Checks the page dictionary before the application one and returns the value once, so
        /// unlike SetDynamicResource it will not follow later resource changes.
        /// </summary>
        object GetStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        /// <summary>
        /// Each theme branch is a dynamic resource, so the property follows both light/dark
        /// switches and later changes to either key.
        /// </summary>
        static void SetAppThemeResource(BindableObject target, BindableProperty property, string lightKey, string darkKey)
        {
            var appTheme = new AppThemeBindingExtension
            {
                Light = new Microsoft.Maui.Controls.Internals.DynamicResource(lightKey),
                Dark = new Microsoft.Maui.Controls.Internals.DynamicResource(darkKey),
            };
            var services = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
            // ProvideValue needs the target object and property, supplied here through
            // IProvideValueTarget.
            services.Add(typeof(IProvideValueTarget), new ResourceTarget(target, property));
            target.SetBinding(property, ((IMarkupExtension<BindingBase>)appTheme).ProvideValue(services));
        }

        sealed class ResourceTarget : IProvideValueTarget
        {
            public ResourceTarget(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }
        }
    }
}
