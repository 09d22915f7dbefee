/*
 * Defines console operations: running a labelled action with a finish callback, finding the DDL
 * command log folder, and checked server start and stop.
 */
using System;

namespace Zenranix.RALMETIX
{
    public interface IAdminConsole
    {
        void StartAction(string message, Action action, Action onFinish);
        String GetDdlCommandsLogDir();
        bool SupportsAdvancedActions();
        bool CanStartServer();
        void StartServer();
        bool CanStopServer();
        void StopServer();
    }
}
