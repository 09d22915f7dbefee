/*
 * Holds the settings used to start a runtime: its path, port, listen addresses and base path, plus
 * mode, log level and database prompts. The constructor takes the four location values and sets
 * defaults: Development mode, Info log level, asking to sync the database, and hiding the built-in
 * database browse button. Configuration and Constants start empty and are filled in place, because
 * their setters are private.
 */
using System;
using System.Collections.Generic;

namespace Zenranix.RALMETIX
{
    public class StartupInfo
    {
        public StartupInfo(string runtimePath, int runtimePort, string runtimeListenAddresses, string basePath)
        {
            this.RuntimePath = runtimePath;
            this.RuntimePort = runtimePort;
            this.RuntimeListenAddresses = runtimeListenAddresses;
            this.BasePath = basePath;

            this.StartupMode = StartupMode.Development;
            this.AutoSubscribeLogLevel = LogLevel.Info;
            this.AskToSyncDatabase = true;
            this.ShowBrowseBuiltInDatabaseButton = false;
            this.Configuration = new Dictionary<string, string>();
            this.Constants = new Dictionary<string, string>();
        }

        public String RuntimePath { get; set; }
        public int RuntimePort { get; set; }
        public String RuntimeListenAddresses { get; set; }
        public String BasePath { get; set; }
        public StartupMode StartupMode { get; set; }
        public LogLevel AutoSubscribeLogLevel { get; set; }
        public Boolean AskToSyncDatabase { get; set; }
        public Boolean ShowBrowseBuiltInDatabaseButton { get; set; }

        public Dictionary<String, String> Configuration { get; private set; }
        public Dictionary<String, String> Constants { get; private set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public String AdminPassword { get; set; }

    }

}
