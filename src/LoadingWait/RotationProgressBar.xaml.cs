/*
 * Loads the control's XAML markup; no behaviour is added in code.
 */
using System.Windows.Controls;


namespace WelteTra.Components.LoadingWait
{
    public partial class RotationProgressBar : UserControl
    {
        public RotationProgressBar()
        {
            InitializeComponent();
        }
    }
}
