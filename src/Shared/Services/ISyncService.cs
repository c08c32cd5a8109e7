/*
 * Reads and replaces the whole sync settings object as one unit.
 */
namespace FTM.Shared.Services
{
    public interface ISyncService
    {
        SyncSettings GetSettings();

        void SetSetting(SyncSettings settings);
    }
}
