// Stand-in for the theme library of the application that loads WelteTra.Components: only the
// window base class that LoadRawData derives from, with nothing beyond Window's own members.
using System.Windows;

namespace MovieMaker.Themes
{
    /// <summary>
    /// Plain WPF window in place of the host application's themed window.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
