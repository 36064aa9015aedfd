namespace QUAVERIX.Helpers;

/// <summary>An Entry whose underline the platform handler hides when NoUnderline is set.</summary>
public class CustomEntry : Entry
{
    public static readonly BindableProperty NoUnderlineProperty =
        BindableProperty.Create(nameof(NoUnderline), typeof(bool), typeof(CustomEntry), false);

    public bool NoUnderline
    {
        get => (bool)GetValue(NoUnderlineProperty);
        set => SetValue(NoUnderlineProperty, value);
    }
}
