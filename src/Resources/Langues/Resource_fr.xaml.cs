/*
 * Code-behind for a resource dictionary whose constructor loads its XAML entries.
 */
using Microsoft.Maui.Controls;

namespace QUAVERIX.Resources.Langues;

public partial class Resource_fr : ResourceDictionary
{
    public Resource_fr()
    {
        InitializeComponent();
    }
}
