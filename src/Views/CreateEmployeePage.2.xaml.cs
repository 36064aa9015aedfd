using Microsoft.Maui.Controls;

namespace QUAVERIX.Views;

public partial class CreateEmployeePage : ContentPage
{
	/// <summary>
	/// Builds the controls declared in the XAML; must run before anything uses them.
	/// </summary>
	public CreateEmployeePage()
	{
		InitializeComponent();
	}
}
