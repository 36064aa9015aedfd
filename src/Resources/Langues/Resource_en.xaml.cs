/*
 * Code-behind that builds a MAUI resource dictionary from its paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace QUAVERIX.Resources.Langues;

public partial class Resource_en : ResourceDictionary
{
    public Resource_en()
    {
        // Loads the XAML entries; without this call the dictionary stays empty.
        InitializeComponent();
    }
}
