/*
 * Starts a WPF application whose main window stacks a RotationProgressBar and a DottedBox. Once
 * that window has loaded, a WpfHostWindow shows a gray TranView that drags the host when pressed.
 * A modal LoadRawData dialog then runs Work, which reports one progress step every three seconds.
 * After the dialog closes, the result, or "none", appears in a message box.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelteTra.Components.LoadingWait;
using WelteTra.Components.MTWindows;
using WelteTra.Components.WPF.View;

namespace WelteTra.Components.Example
{
    /// <summary>
    /// Does the host application's part for every job of the library: a main window, the
    /// Resources/tran.png that TranView shows by default, and the work that LoadRawData runs.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Serves both as the dialog's maximum and as the loop's bound, so the last report, step
        /// 10, reaches the maximum.
        /// </summary>
        private const int StepCount = 10;

        /// <summary>
        /// WPF needs its UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            StackPanel panel = new StackPanel();
            panel.Children.Add(new RotationProgressBar());
            panel.Children.Add(new DottedBox { Width = 120, Height = 68, Margin = new Thickness(20) });
            Window mainWindow = new Window { Title = "WelteTra.Components", Width = 400, Height = 300, Content = panel };
            mainWindow.Loaded += MainWindow_Loaded;
            app.Run(mainWindow);
        }

        private static void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            TranView tranView = new TranView(120, 68);
            tranView.Background = new SolidColorBrush(Colors.DimGray);
            WpfHostWindow host = new WpfHostWindow();
            host.SetWpfControl(tranView);
            // Preview, since TranView marks a click on an empty slot as handled.
            tranView.PreviewMouseDown += host.DragMove;
            host.Show();

            LoadRawData loading = new LoadRawData("Loading raw data...", true);
            loading.SetMaxnum(StepCount);
            loading.DoWork(Work);
            // ShowDialog blocks, so Result is read only once the dialog has closed.
            loading.ShowDialog();
            MessageBox.Show($"Result: {loading.Result ?? "none"}");
        }

        private static void Work(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            for (int step = 1; step <= StepCount; step++)
            {
                Thread.Sleep(3000);
                // Checked after each three-second sleep, so a cancel can take up to three seconds
                // to be seen and leaves e.Result unset; a full run takes 10 × 3 = 30 seconds.
                if (worker.CancellationPending)
                {
                    return;
                }
                worker.ReportProgress(step, $"Step {step} of {StepCount}");
            }
            e.Result = $"{StepCount} steps done";
        }
    }
}
