/*
 * Contract for preparing a sync error log report and closing it.
 */
namespace FTM.Shared.Services
{
    public interface ISyncErrorLogManager
    {
        void PrepareSyncErrorLogReport();

        void CloseSyncErrorLogReport();
    }
}
