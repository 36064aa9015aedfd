using Microsoft.Maui.Controls;
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class CreateEmployeePage : ContentPage
{
	/// <summary>
	/// Builds the controls declared in the XAML; must run before anything uses them. The view
	/// model is the one the XAML declares.
	/// </summary>
	public CreateEmployeePage()
	{
		InitializeComponent();
		_vm = (CreateEmployeeViewModel)BindingContext;
	}
}
