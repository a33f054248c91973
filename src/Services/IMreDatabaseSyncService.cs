/*
 * Synchronizes the MRE database on request and exposes a DbChanged event.
 */
using System;

namespace Maps.Analytics.Plugin.Services
{
    public interface IMreDatabaseSyncService
    {
        void SyncMreDatabase();

        event EventHandler DbChanged;
    }
}
