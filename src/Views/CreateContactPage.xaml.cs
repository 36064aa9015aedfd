/*
 * Delegates to an injected view model: the page makes it the binding context, loads countries
 * whenever it appears, and forwards subject details to it.
 */
using System;
using QUAVERIX.Helpers;
using QUAVERIX.Models;
using QUAVERIX.ViewsModels;

namespace QUAVERIX.Views;

public partial class CreateContactPage
{
    private readonly CreateContactViewModel _vm;

    public CreateContactPage(CreateContactViewModel vm)
    {
        _vm = vm;

        InitializeComponent();
        BindingContext = _vm;
    }

    protected override void OnAppearing()
    {
        // Runs on every appearance, not once, and passes the page itself as the command parameter.
        _vm.MyLoadCountriesCommand.Execute(this);
        base.OnAppearing();
    }

    public void SetSubjectDetails(Guid subjectId, SubjectNames subjectType)
    {
        _vm.SetSubjectDetails(subjectId, subjectType);
    }
}
