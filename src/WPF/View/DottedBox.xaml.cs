/*
 * Loads the control's XAML markup; all of its content is declared there.
 */
using System.Windows.Controls;

namespace WelteTra.Components.WPF.View;

public partial class DottedBox : UserControl
{
    public DottedBox()
    {
        InitializeComponent();
    }
}
