/*
 * Polls the sync settings for an error log id. When one is present, it downloads the matching PDF
 * into the temp directory and shows it through ReportViewManager. The timer first fires at once
 * and then every minute. PrepareSyncErrorLogReport replaces it with one that fires after ten
 * seconds and switches back to the minute schedule after that tick. An existing PDF file marks a
 * report already fetched. Closing the window deletes the file and, unless the close came from
 * CloseSyncErrorLogReport, clears the id in settings.
 */
using System;
using System.IO;
using System.Threading;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Services.SyncErrorLogReporter.ErrorLogReportWindow;

namespace FTM.Services.SyncErrorLogReporter
{
    public class SyncErrorLogManager : ISyncErrorLogManager
    {
        /// <summary>
        /// Passed as the timer state so a tick knows whether it must switch back to the regular
        /// schedule.
        /// </summary>
        private enum TimerType
        {
            Regular = 1,
            Request = 2
        }

        /// <summary>
        /// RegularInterval counts minutes, while RequestInterval counts seconds.
        /// </summary>
        private const int RegularInterval = 1;
		    private const int RequestInterval = 10;

        private Timer _checkErrorLogTimer;
        private readonly ISyncService _syncService;
        private string _syncErrorLogId;
		    private readonly object _lock = new object();

		    /// <summary>
		    /// True means a window close clears the id in settings; CloseSyncErrorLogReport sets it
		    /// false to keep the id, and each window load resets it to true.
		    /// </summary>
		    private bool _manuallyClose = true;

      public SyncErrorLogManager(ISyncService syncService)
        {
            ReportViewManager.Instance.ReportViewClosed += OnReportViewClosed;
            ReportViewManager.Instance.ReportViewLoaded += OnReportViewLoaded;

            _syncService = syncService;

            lock (_lock)
			{
				_checkErrorLogTimer = new Timer(OnTimerTick, TimerType.Regular, TimeSpan.Zero, TimeSpan.FromMinutes(RegularInterval));
			}
        }

	    private void OnReportViewLoaded(object sender, EventArgs eventArgs)
	    {
			_manuallyClose = true;
	    }

	    public void PrepareSyncErrorLogReport()
        {
            _syncErrorLogId = _syncService?.GetSettings().SyncErrorLogID;
			lock (_lock)
			{
				_checkErrorLogTimer?.Dispose();
				_checkErrorLogTimer = new Timer(OnTimerTick, TimerType.Request, TimeSpan.FromSeconds(RequestInterval), TimeSpan.FromMinutes(RegularInterval));
			}
        }

        private void OnTimerTick(object state)
        {
            // After Clear nulls the id, each tick re-reads it from settings, so a newly stored id
            // is picked up within a minute.
            if (string.IsNullOrEmpty(_syncErrorLogId))
            {
                _syncErrorLogId = _syncService?.GetSettings().SyncErrorLogID;
            }

            if (string.IsNullOrEmpty(_syncErrorLogId))
            {
                return;
            }

            var filePath = Path.Combine(FileUtils.TempDirectory, _syncErrorLogId + ".pdf");
			// A tick that finds the lock held returns at once, so overlapping callbacks and timer
			// replacement never run together.
			if (Monitor.TryEnter(_lock))
			{
				try
				{
					// An existing file means this id was already downloaded and shown, so no
					// second download or window follows.
					if (!File.Exists(filePath))
					{
						CreateReport(filePath);
					}

					if ((TimerType)state == TimerType.Request)
					{
						_checkErrorLogTimer?.Dispose();
						_checkErrorLogTimer = new Timer(OnTimerTick, TimerType.Regular, TimeSpan.FromMinutes(RegularInterval), TimeSpan.FromMinutes(RegularInterval));
					}
				}
				finally
				{
					Monitor.Exit(_lock);
				}
			}
		}

        private void CreateReport(string filePath)
        {
            try
            {
                var provider = new SyncErrorLogReportProvider(_syncErrorLogId);
                var result = provider.PrepareSyncErrorLogReport(filePath);

                if (result)
                {
                    ReportViewManager.Instance.CreateErrorLogReport(_syncErrorLogId, filePath);
                }
            }
            catch (Exception)
            {
                // A failed download deletes the file and, while _manuallyClose is true, clears the
                // id from settings, so the next tick finds no id and does not retry.
                Clear();
            }
        }

	    private void OnReportViewClosed(object o, EventArgs eventArgs)
	    {
			Clear();
	    }

	    public void CloseSyncErrorLogReport()
	    {
		    _manuallyClose = false;
		    ReportViewManager.Instance.CloseReportView();
	    }

	    private void Clear()
        {
            try
            {
                if (_manuallyClose)
                {
                    var settings = _syncService.GetSettings();
                    settings.SyncErrorLogID = null;
                    _syncService.SetSetting(settings);
                }

                FileUtils.DeleteFiles(FileUtils.TempDirectory, _syncErrorLogId + ".pdf");
                _syncErrorLogId = null;
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
