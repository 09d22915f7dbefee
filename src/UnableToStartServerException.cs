/*
 * Signals a failed server start and carries the server's log text for the caller to show.
 */
using System;

namespace Zenranix.RALMETIX
{
    public class UnableToStartServerException : ApplicationException
    {
        public UnableToStartServerException(String serverLog)
            : base("Unable to start server")
        {
            this.ServerLog = serverLog;
        }

        public String ServerLog { get; private set; }
    }
}
