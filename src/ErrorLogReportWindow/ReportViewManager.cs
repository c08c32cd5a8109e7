/*
 * Runs the report window on its own STA background thread with its own WPF dispatcher loop,
 * separate from the caller's thread. One shared instance holds that thread, the window and its
 * view model. The first CreateErrorLogReport call starts the thread. Later calls, while the thread
 * is alive, move onto the window's dispatcher to swap the title and PDF path and bring the window
 * forward. Loaded and Closed are passed on through ReportViewLoaded and ReportViewClosed, raised
 * with BeginInvoke so the window thread does not wait for subscribers.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace FTM.Services.SyncErrorLogReporter.ErrorLogReportWindow
{
    internal sealed class ReportViewManager : IDisposable
    {
        /// <summary>
        /// Created on first access to Instance and kept for the life of the process.
        /// </summary>
        private static ReportViewManager _instance;
        private Thread _executionThread;
        private Window _reportView;
        private SyncErrorLogReportVm _reportVm;

        public static ReportViewManager Instance => _instance ?? (_instance = new ReportViewManager());

        private ReportViewManager()
        {
        }

        public event EventHandler ReportViewClosed;

        public event EventHandler ReportViewLoaded;

        public void CreateErrorLogReport(string syncErrorLogId, string filePath)
        {
            // A fresh thread is needed only when none exists or the previous one has ended. The
            // previous thread ends once its window closes and its dispatcher shuts down.
            if (_executionThread == null || !_executionThread.IsAlive)
            {
                // The window and view model are built inside the new thread so that its dispatcher
                // owns them; WPF objects may only be touched from the thread that created them.
                _executionThread = new Thread(() =>
                {
                    _reportView = new SyncErrorLogReportView();
                    _reportVm = new SyncErrorLogReportVm {Title = syncErrorLogId, ImagePath = filePath};
                    _reportView.DataContext = _reportVm;


                    _reportView.Loaded += (sender, args) =>
                    {
                        ReportViewLoaded?.BeginInvoke(null, EventArgs.Empty, null, null);
                    };

                    _reportView.Show();
                    // Shutting the dispatcher down makes Dispatcher.Run return, which ends the
                    // thread so the next CreateErrorLogReport starts a new one. Nulling
                    // _reportView turns BringUpReportView and CloseReportView into no-ops.
                    _reportView.Closed += (sender, args) =>
                    {
                        _reportView.Dispatcher.InvokeShutdown();
                        _reportView = null;
                        ReportViewClosed?.BeginInvoke(null, EventArgs.Empty, null, null);
                    };
                    // Blocks here, pumping this thread's window messages until InvokeShutdown is
                    // called from the Closed handler.
                    Dispatcher.Run();
                });
                // WPF windows require an STA thread, and a background thread does not keep the
                // process alive on exit.
                _executionThread.SetApartmentState(ApartmentState.STA);
                _executionThread.IsBackground = true;
                _executionThread.Start();
            }
            else
            {
                // The window is already running, so it is reused: the new id and path are applied
                // on its own thread, and setting ImagePath re-renders the PDF there.
                _reportView?.Dispatcher.BeginInvoke((Action) (() =>
                {
					if (_reportVm == null)
					{
						return;
					}

                    _reportVm.Title = syncErrorLogId;
                    _reportVm.ImagePath = filePath;
                    BringUpView();
                }));
            }
        }

        public void BringUpReportView()
        {
            _reportView?.Dispatcher.BeginInvoke((Action) BringUpView);
        }

        public void CloseReportView()
        {            
            // Invoke waits until the window has handled Close, so the Closed handler has run by
            // the time this returns.
            _reportView?.Dispatcher.Invoke(() =>
            {
                _reportView.Close();
            });
        }

        private void BringUpView()
        {
            // A minimized window is restored first, because Activate alone would leave it
            // minimized.
            _reportView.WindowState = WindowState.Normal;
            _reportView.Activate();
        }

        public void Dispose()
        {
            CloseReportView();
        }
    }
}
