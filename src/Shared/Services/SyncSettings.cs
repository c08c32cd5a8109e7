/*
 * Sync settings holding the identifier of the sync error log.
 */
namespace FTM.Shared.Services
{
    public class SyncSettings
    {
        public string SyncErrorLogID { get; set; }
    }
}
