/*
 * Shows a progress window, owned by the application's main window, while a caller-supplied handler
 * runs on a BackgroundWorker, then closes itself and exposes the handler's result. The caller sets
 * the bar maximum with SetMaxnum and passes a DoWork handler to DoWork; the handler's progress
 * reports update the bar and the info text. With auto-reporting on, a background task also
 * advances the bar one unit at a time, paced from the measured time per real unit, until either
 * value reaches 95 percent of the maximum. The close button only requests cancellation; the window
 * closes when the worker completes, and closing cleans up the worker and the task.
 */
using MovieMaker.Themes;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace WelteTra.Components.LoadingWait
{
    public partial class LoadRawData : MetroWindow
    {
        /// <summary>
        /// Runs AutoReportProcess; set by DoWork only in auto mode and awaited when the window
        /// closes.
        /// </summary>
        private Task _autoReportTask;
        public object Result { get; private set; }
        /// <summary>
        /// Milliseconds between simulated steps; ProgressChanged recomputes it with a cap of 5000,
        /// and AutoReportProcess never waits less than 2000.
        /// </summary>
        private int _autoReportDuration = 2000;
        /// <summary>
        /// Started on the first progress report in auto mode and never reset, so elapsed time
        /// divided by the last real value gives milliseconds per unit.
        /// </summary>
        Stopwatch sw = new();
        /// <summary>
        /// Last value reported by the worker, also read by the auto task from another thread.
        /// </summary>
        int _realReportValue;
        /// <summary>
        /// Simulated value, incremented only by AutoReportProcess.
        /// </summary>
        int _autoReportValue;
        /// <summary>
        /// Stays zero until SetMaxnum is called; the auto loop's target Floor(0 * 0.95) is then 0,
        /// so the loop ends at once.
        /// </summary>
        int _maxValue;
        CancellationTokenSource _cancellationTokenSource;
        BackgroundWorker m_bgWorker;
        public LoadRawData()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Cleanup runs however the window closes, including the Close call made when the
            // worker completes.
            this.Closed += LoadRawData_Closed;
            InitWorker();
        }
        public LoadRawData(string info):this()
        {
            this.lblInfo.Text = info;
        }
        public LoadRawData(string info, bool isAutoReport) : this(info)
        {
            if (isAutoReport)
            {
                // Simulated progress runs only when isAutoReport is set; every other path checks
                // the token source for null. DoWork starts it, once SetMaxnum has set the maximum.
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread. Each pass waits, bumps the simulated value and shows it
        /// only when it is ahead of the real value. Example: with a maximum of 200, the loop stops
        /// once either value reaches Floor(190.0) = 190.
        /// </summary>
        void AutoReportProcess()
        {
            try
            {
                while (Math.Max(_autoReportValue, _realReportValue) < Math.Floor(_maxValue * 0.95))
                {
                    var wait = Task.Delay(Math.Max(_autoReportDuration,2000));
                    // Wait with the token throws OperationCanceledException as soon as the source
                    // is cancelled, so the loop ends without waiting out the delay.
                    wait.Wait(_cancellationTokenSource.Token);
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    }
                    _autoReportValue++;
                    if (_autoReportValue > _realReportValue)
                    {
                       
                        // The bar is a WPF control owned by the UI thread, so the write is
                        // marshalled there.
                        this.Dispatcher.Invoke(() =>
                        {
                            pBar.Value = _autoReportValue;
                        });
                    }
                }
            }
            catch (OperationCanceledException) { }
        }
        /// <summary>
        /// The worker and the auto task are cancelled before the task is awaited; the token source
        /// is disposed last because the task still reads it.
        /// </summary>
        private async void LoadRawData_Closed(object sender, EventArgs e)
        {
            if (this.m_bgWorker != null)
            {
                this.m_bgWorker.CancelAsync();
                this.m_bgWorker.Dispose();
                this.m_bgWorker = null;
            }
            _cancellationTokenSource?.Cancel();
            if (_autoReportTask!=null)
            {
                await _autoReportTask;
                _autoReportTask.Dispose();
            }
            _cancellationTokenSource?.Dispose();
        }
        private void InitWorker()
        {
            this.m_bgWorker = new BackgroundWorker();
            this.m_bgWorker.WorkerReportsProgress = true;
            this.m_bgWorker.WorkerSupportsCancellation = true;
            // When RunWorkerAsync is called from the UI thread, these events are raised on it, so
            // their handlers touch controls directly.
            this.m_bgWorker.RunWorkerCompleted += M_bgWorker_RunWorkerCompleted;
            this.m_bgWorker.ProgressChanged += M_bgWorker_ProgressChanged;
        }

        /// <summary>
        /// In auto mode, before the new value is stored, the step delay is re-estimated: elapsed
        /// time divided by the previous real value gives ms per unit, multiplied by the gap between
        /// the simulated and the previous real value, capped at 5000. Example: 6000 ms at real
        /// value 3 gives 2000 ms per unit; with the simulated value at 5 the gap is 2, so the delay
        /// becomes 4000.
        /// </summary>
        private void M_bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var previousAutoReportValue = _autoReportValue;
            if (_cancellationTokenSource!=null)
            {
                var elapsedMilliseconds = sw.Elapsed.TotalMilliseconds;
                // Skipped on the first report, before the stopwatch runs, so the first estimate
                // comes from the second report.
                if (elapsedMilliseconds != 0)
                {
                    var millisecondsPerUnit = elapsedMilliseconds / _realReportValue;
                    var estimateExecuteDuration = Math.Abs(previousAutoReportValue - _realReportValue) * millisecondsPerUnit;
                    _autoReportDuration = Math.Min((int)Math.Floor(estimateExecuteDuration),5000);
                }
                if (!sw.IsRunning)
                {
                    sw.Start();
                }
            }
            System.Console.WriteLine($"Auto Report Duration:{_autoReportDuration}");
            _realReportValue = e.ProgressPercentage;
            // A real value below the simulated one leaves the bar alone, so it is not pulled back.
            if (_realReportValue > _autoReportValue)
            {
                this.pBar.Value = _realReportValue;
            }
            if (e.UserState != null)
            {
                this.lblInfo.Text = e.UserState.ToString();
            }

        }

        /// <summary>
        /// The result is stored before closing so the caller can read it once the window has
        /// closed; a run that the work handler marks cancelled leaves it null.
        /// </summary>
        private void M_bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Result = e.Cancelled ? null : e.Result;
            this.Close();
        }
        /// <summary>
        /// 开始工作
        /// </summary>
        /// <param name="workHandler"></param>
        public void DoWork(DoWorkEventHandler workHandler)
        {
            // A call made while the worker runs is ignored.
            if (this.m_bgWorker.IsBusy)
            {
                return;
            }
            // Removing before adding stops the same handler from being attached twice across runs;
            // a different handler passed earlier stays attached and runs as well.
            this.m_bgWorker.DoWork -= workHandler;
            this.m_bgWorker.DoWork += workHandler;
            this.m_bgWorker.RunWorkerAsync();
            if (_cancellationTokenSource != null)
            {
                // Because the token is passed, a source cancelled before the task starts gives a
                // cancelled task that never runs AutoReportProcess.
                _autoReportTask = Task.Run(() =>
                {
                    AutoReportProcess();
                },_cancellationTokenSource.Token);
            }
        }
        /// <summary>
        /// Sets both the auto loop's 95 percent threshold and the bar maximum, so worker reports
        /// are in the same units as maxnum rather than percentages.
        /// </summary>
        public void SetMaxnum(int maxnum)
        {
            this._maxValue = maxnum;
            this.pBar.Maximum = maxnum;
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // The window closes with a null Result only if the work handler checks
            // CancellationPending and sets e.Cancel; either way it closes when the worker
            // completes.
            this.m_bgWorker.CancelAsync();
            this._cancellationTokenSource?.Cancel();
        }
    }
}
