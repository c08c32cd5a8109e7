/*
 * Runs a sync error log report from the command line. The first argument becomes the
 * SyncErrorLogID in an in-memory ISyncService, which holds the settings for SyncErrorLogManager to
 * read or replace. The report is prepared, stays open until Enter is pressed, and is then closed.
 */
using System;
using FTM.Services.SyncErrorLogReporter;
using FTM.Shared.Services;

namespace Example
{
    // Plays the calling program: hands its sync service to SyncErrorLogManager.
    // Example.exe <sync error log id>
    internal static class Program
    {
        private sealed class InMemorySyncService : ISyncService
        {
            private SyncSettings _settings;

            public InMemorySyncService(SyncSettings settings)
            {
                _settings = settings;
            }

            public SyncSettings GetSettings() => _settings;

            public void SetSetting(SyncSettings settings)
            {
                _settings = settings;
            }
        }

        private static void Main(string[] args)
        {
            // With no argument, args[0] throws IndexOutOfRangeException before anything is
            // prepared.
            var syncService = new InMemorySyncService(new SyncSettings { SyncErrorLogID = args[0] });
            var manager = new SyncErrorLogManager(syncService);
            manager.PrepareSyncErrorLogReport();

            Console.WriteLine("Press Enter to close the report.");
            Console.ReadLine();
            manager.CloseSyncErrorLogReport();
        }
    }
}
