using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenranix.Modeler.Utility.Forms;

namespace Zenranix.RALMETIX
{
    /// <summary>
    /// A client to the RALMETIX runtime. A client represents a single runtime instance. Multiple runtime instances should be represented by multiple client objects.
    /// It uses the admin interface of the runtime.
    /// </summary>
    public class RALMETIXClient
    {
		private readonly string baseUrl;
        private readonly string password;

		/// <summary>
		/// Creates a client.
		/// </summary>
		/// <param name="baseUrl">Base URL of the runtime admin interface.
		/// Example: "http://localhost:8081/"</param>
		/// <param name="password">Password for the runtime admin interface.</param>
		public RALMETIXClient(string baseUrl, string password)
		{
            if (!baseUrl.EndsWith("/"))
            {
                baseUrl = baseUrl + "/";
            }
			
			this.baseUrl = baseUrl;
			this.password = password;
		}

		/// <summary>
		/// Base URL of the admin interface, which always ends with a forward slash.
		/// </summary>
		public string BaseUrl
		{
			get { return this.baseUrl; }
		}

		/// <summary>
		/// Password for the admin interface.
		/// </summary>
		public string Password
		{
			get { return this.password; }
		}
		
		/// <summary>
		/// Sends a ping message to the admin interface. Can be used to check if the admin interface is responding.
		/// </summary>
		/// <param name="timeout">The timeout (msecs) after which the ping should give up if no response is received.</param>
		/// <returns>Whether the admin interface responded before the timeout.</returns>
		public bool Ping(int timeout)
		{
			// Only RALMETIXException counts as no answer; DoHttpRequest and Execute wrap network and
			// parse failures in it, and CheckSuccess is expected to throw it for a server-side
			// error.
			try 
			{
				this.CreateRequest("echo").Param("echo", "ping").Execute(timeout).CheckSuccess();
				return true;
			} 
			catch (RALMETIXException)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Convenience method to create a log subscriber to use the console (Console.Out).
		/// </summary>
		/// <param name="name">Name of the subscriber.</param>
		/// <param name="autoSubscribeLevel">Minimum log level for which the subscriber will directly listen to appenders.</param>
		public void CreateConsoleLogSubscriber(string name, LogLevel autoSubscribeLevel)
		{
			// The level is sent as its upper-case enum name, for example a member named Info
			// becomes "INFO".
			this.CreateRequest("create_log_subscriber")
				.Param("name", name)
				.Param("autosubscribe", autoSubscribeLevel.ToString().ToUpperInvariant())
				.Param("type", "console")
				.Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Convenience method to create a log subscriber to use a simple file. The file will be automatically 
		/// renamed in a rotation system if maxFileSize is exceeded.
		/// </summary>
		/// <param name="name">Name of the subscriber.</param>
		/// <param name="autoSubscribeLevel">Minimum log level for which the subscriber will directly listen to appenders.</param>
		/// <param name="filePath">Path to the log file.</param>
		/// <param name="maxSize">Maximum file size of the log file (in kB) before it should be rotated.</param>
		/// <param name="maxRotate">Maximum number of rotated log files to keep.</param>
		public void CreateFileLogSubscriber(string name, LogLevel autoSubscribeLevel, string filePath, int maxSize, int maxRotate)
		{
			this.CreateRequest("create_log_subscriber")
				.Param("name", name)
				.Param("autosubscribe", autoSubscribeLevel.ToString().ToUpperInvariant())
				.Param("type", "file")
				.Param("filename", filePath)
				.Param("max_size", maxSize)
				.Param("max_rotate", maxRotate)
				.Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Convenience method to create a log subscriber that sends the log messages as JSON to a TCP server.
		/// </summary>
		/// <param name="name">Name of the subscriber.</param>
		/// <param name="autoSubscribeLevel">Minimum log level for which the subscriber will directly listen to appenders.</param>
		/// <param name="host">Hostname of the TCP/JSON server.</param>
		/// <param name="port">Port of the TCP/JSON server.</param>
        public void CreateTcpJsonLogSubscriber(string name, LogLevel autoSubscribeLevel, string host, int port)
		{
			this.CreateRequest("create_log_subscriber")
				.Param("name", name)
				.Param("autosubscribe", autoSubscribeLevel.ToString().ToUpperInvariant())
				.Param("type", "tcpjson")
                .Param("host", host)
                .Param("port", port)
				.Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Start the logging subsystem. It has to be started before any client code can log a message to a subscriber.
		/// </summary>
		public void StartLogging()
		{
			this.CreateRequest("start_logging").Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Gets the effective log levels for the specified subscriber. It is a dictionary that maps log nodes to log levels.
		/// </summary>
		/// <param name="subscriberName">Name of the subscriber for which to get the log levels.</param>
		/// <returns>Effective log levels. It is a dictionary that maps log nodes to log levels.</returns>
		public Dictionary<string, string> GetLogLevels(string subscriberName)
		{
			var levels = new Dictionary<string, string>();
			
			JObject feedback = this.CreateRequest("get_log_settings").Param("subscriber", subscriberName).Execute().CheckSuccess().Feedback;
			
			// Each feedback value is cast to string; adding the same node name twice would throw,
			// but JSON object property names are taken to be unique.
			foreach (var pair in feedback.Properties()) {
				levels.Add(pair.Name, (string)pair.Value);
			}
			
			return levels;
		}
		
		/// <summary>
		/// Sets the log level of a specific log node for a specific subscriber.
		/// </summary>
		/// <param name="subscriberName">Name of the subscriber for which to subscribe a log node.</param>
		/// <param name="node">Node to subscribe.</param>
		/// <param name="level">Log level to which to set this node.</param>
		public void SetLogLevel(string subscriberName, string node, string level)
		{
			this.CreateRequest("set_log_level")
				.Param("subscriber", subscriberName)
				.Param("node", node)
				.Param("level", level)
				.Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Removes a log subscriber.
		/// </summary>
		/// <param name="subscriberName">Name of the subscriber to remove.</param>
		public void RemoveLogSubscriber(string subscriberName)
		{
			this.CreateRequest("remove_log_subscriber").Param("name", subscriberName).Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Update the configuration of the app container, more specifically the port number and the listening addresses.
		/// </summary>
		/// <param name="port">Port number on which the runtime should listen for HTTP requests.</param>
		/// <param name="listenAddresses">Addresses which the runtime should listen on for HTTP requests.</param>
		public void UpdateAppContainerConfiguration(int port, string listenAddresses)
		{
			this.CreateRequest("update_appcontainer_configuration")
				.Param("runtime_port", port)
				.Param("runtime_listen_addresses", listenAddresses)
				.Execute().CheckSuccess();
		}

        /// <summary>
        /// Updates the configuration of the system.
        /// </summary>
        /// <param name="config">Dictionary of key-value pairs of configuration parameters. Values are either strings
        /// or nested dictionaries of the same form.</param>
        public void UpdateConfiguration (Dictionary<string, object> config)
        {
            var request = this.CreateRequest("update_configuration");

            // Every value that is not a nested dictionary must be a string or null; an int or bool
            // value throws InvalidCastException before anything is sent.
            foreach (var key in config.Keys)
            {
           		object value = config[key];
           		var dictionary = value as Dictionary<string, object>;
           		if (dictionary != null) 
				{
           			request.Param(key, dictionary);
				}
           		else 
				{
					request.Param(key, (string)value);
       			}
        	}

            request.Execute().CheckSuccess();
        }

		/// <summary>
		/// Creates an admin user account with the specified password.
		/// </summary>
		public void CreateAdminUser (string password)
		{
			this.CreateRequest("create_admin_user").Param("password", password).Execute().CheckSuccess();
		}

		/// <summary>
		/// Updates the user name and password of the admin user account.
		/// </summary>
		public void UpdateAdminUser (string userName, string password)
		{
			this.CreateRequest("update_admin_user").Param("username", userName).Param("password", password).Execute().CheckSuccess();
		}
        
		/// <summary>
		/// Starts the runtime. This should be called after a call to UpdateConfiguration.
		/// </summary>
		/// <returns>Result of the start operation.</returns>
		public StartResult Start()
		{
			// Int32.MaxValue milliseconds, about 24.8 days, serves as no practical limit because
			// start may run for a long time.
			var startResponse = this.CreateRequest("start").Execute(Int32.MaxValue);
			var result = new StartResult();
		
			switch(startResponse.Result)
			{
				case 0:
					result.Type = StartResultType.Success;
					break;
				case 2:
					result.Type = StartResultType.NoExistingDb;
					// These feedback fields are read only for the matching result codes; if one is
					// missing, the explicit cast throws instead of leaving a default value.
					result.DatabaseName = (string)startResponse.Feedback["dbname"];
					break;
				case 3:
					result.Type = StartResultType.InvalidDbStructure;
					// The number is cast to SynchronizationReason without a check, so an unknown
					// number gives an enum value that has no name.
					result.SynchronizationReason = (RALMETIXClient.SynchronizationReason)(int)startResponse.Feedback["synchronizationreason"];
					result.NumberOfCommands = (int)startResponse.Feedback["numberofcommands"];
					break;
				case 4:
					result.Type = StartResultType.MissingMicroflowConstant;
					break;
				case 5:
					result.Type = StartResultType.Admin1;
					result.Users = JsonConvert.DeserializeObject<string[]>(startResponse.Feedback["users"].ToString());
					break;
				case 6:
					result.Type = StartResultType.InvalidState;
					break;
				case 7:
					result.Type = StartResultType.MissingDTAP;
					break;
				case 8:
					result.Type = StartResultType.MissingBasePath;
					break;
				case 9:
					result.Type = StartResultType.MissingRuntimePath;
					break;
				case 10:
					result.Type = StartResultType.InvalidLicenseKeyFile;
					break;
				case 11:
					result.Type = StartResultType.SecurityDisabled;
					break;
				case 12:
					result.Type = StartResultType.StartupActionFailed;
					break;
				case 13:
					result.Type = StartResultType.NoMobileInLicenseKey;
					break;
				// Codes 1 and any above 13 have no StartResultType, so they surface as an
				// exception, not as a result.
				default:
					startResponse.CheckSuccess(); //always throws exception since Result != 0
					break;
			}
		
			return result;
		}
		
		/// <summary>
		/// Gets the DDL commands that need to be executed to change the database structure to a state that matches the domain model.
		/// </summary>
		/// <returns>DDL commands that need to be executed.</returns>
		public DdlCommands GetDdlCommands()
		{
			var response = this.CreateRequest("get_ddl_commands").Param("verbose", true).Execute().CheckSuccess();
			
			GetDdlCommandsResult responseResult = response.FeedbackAs<GetDdlCommandsResult>();			
			return new DdlCommands(responseResult.Count, responseResult.Ddl_Commands);
		}

        public void ExecuteDdlCommands(DdlCommands ddlCommands, string ddlCommandsLogDir)
        {
            // The SQL file is written only when there are commands, but execute_ddl_commands is
            // sent in every case.
            if (ddlCommands.Count > 0)
            {
                WriteDdlCommandsToFile(ddlCommands, ddlCommandsLogDir);
            }

            this.CreateRequest("execute_ddl_commands").Execute(Int32.MaxValue).CheckSuccess();
        }
        
        private void WriteDdlCommandsToFile(DdlCommands ddlCommands, string targetDir)
        {
        	DeleteOldDdlCommandsFiles(targetDir);
        	// The timestamp has second resolution, so two writes in the same second use the same
        	// file name and the later one overwrites the earlier.
        	string path = Path.Combine(targetDir, string.Format("{0}_database_commands.sql", DateTime.Now.ToString("yyyyMMdd_HHmmss")));
        	File.WriteAllLines(path, ddlCommands.Commands);
        }
        
        private void DeleteOldDdlCommandsFiles(string targetDir)
        {
        	string[] oldFiles = Directory.GetFiles(targetDir, "*_database_commands.sql");
            // Together with the file written next, this keeps at most ten files: with 12 old
            // files, 3 are deleted to leave 9.
            if (oldFiles.Length < 10)
            {
            	return;
            }
            
            // An ordinal sort of the yyyyMMdd_HHmmss prefix is chronological, so the oldest files
            // come first and are the ones deleted.
            Array.Sort(oldFiles);
            for (int i = 0; i < oldFiles.Length - 9; i++)
            {
            	File.Delete(oldFiles[i]);
            }
        }

        /// <summary>
		/// Indicates the possible states of the runtime/model.
		/// </summary>
		public enum RuntimeStatus
        {	
            Created,
            Starting,
            Running,
            Stopping,
            Stopped,
            Broken,
			
            Unknown // does not exist on server, only on client
        }

		/// <summary>
		/// Gets the status of the runtime.
		/// </summary>
		/// <returns>The status of the runtime.</returns>
        public RuntimeStatus GetRuntimeStatus()
        {
            string status = (string)CreateRequest("runtime_status").Execute().CheckSuccess().Feedback["status"];
			
            try
            {
                // The comparison ignores case, so "running" maps to Running; a null status also
                // throws ArgumentNullException, which is not caught here.
                return (RuntimeStatus)Enum.Parse(typeof(RuntimeStatus), status, true);
            }
            catch (ArgumentException)
            {
                return RuntimeStatus.Unknown;
            }
        }
		
		/// <summary>
		/// Gets information about the runtime and the model.
		/// </summary>
		/// <returns>Information about the runtime and the model.</returns>
		public AboutResult About()
		{
			return CreateRequest("about").Execute().CheckSuccess().FeedbackAs<AboutResult>();
		}
		
		/// <summary>
		/// Starts an HSQLDB database management GUI. Requires HSQLDB to be correctly configured.
		/// </summary>
		public void StartHsqldbGui()
		{
			CreateRequest("start_hsqldb_gui").Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Starts a query testing GUI.
		/// </summary>
		public void StartQueryTester()
		{
			CreateRequest("start_query_tester").Execute().CheckSuccess();
		}
		
        /// <summary>
        /// Instructs the runtime to shut down (i.e. no restart). The client should try to 'Ping' the runtime using a short timeout to confirm that it has actually shut down.
        /// 
		/// <para>Any exception is assumed to indicate that the runtime has shut down; clients should use Ping to check it is actually down. This is done to make the runtime
		/// as much robust as possible; it may for example be shutting down in the background already and not be responsive at the moment we
		/// shut it down.</para>
        /// </summary>
        public void Shutdown()
        {
			try 
			{
				// The response is not checked and every RALMETIXException is ignored, so this method
				// cannot tell whether the shutdown took effect.
				CreateRequest("shutdown").Execute();
			} 
			catch (RALMETIXException)
			{
			}
        }

        /// <summary>
        /// Activates the microflow debugger inside the runtime.
        /// </summary>
        /// <param name="debuggerPassword">Password that is required to connect to the runtime from the microflow editor.</param>
        public void EnableDebugger(string debuggerPassword)
        {
			CreateRequest("enable_debugger").Param("password", debuggerPassword).Execute().CheckSuccess();
        }

        /// <summary>
        /// Stops the microflow debugger inside the runtime.
        /// </summary>
        public void DisableDebugger()
        {
			CreateRequest("disable_debugger").Execute().CheckSuccess();
        }
		
		/// <summary>
		/// Reloads the model without stopping the runtime.
		/// </summary>
		public void ReloadModel()
		{
			CreateRequest("reload_model").Execute().CheckSuccess();
		}
		
		/// <summary>
		/// Shows the runtime threads in a user interface.
		/// </summary>
		public void ShowRuntimeThreads()
		{
            // The result is not checked, so the form also opens when the server reports an error.
            RALMETIXResponse response = CreateRequest("get_all_thread_stack_traces").Execute();
            FormSpecUtil.ShowDialog(new RuntimeThreadsForm(response.Feedback));
		}
		
		private RALMETIXRequest CreateRequest (string actionName)
		{
			return new RALMETIXRequest(this, actionName);
		}
		
		/// <summary>
		/// Indicates the possible reasons why the start operation did not succeed.
		/// </summary>
		public enum StartResultType
		{
			/// <summary>
			/// Start operation succeeded.
			/// </summary>
			Success = 0, 
			/// <summary>
			/// No database with the database name as specified for this application exists.
		 	/// </summary>
			NoExistingDb = 2, 
			/// <summary>
			/// The structure of the database does not match the domain model.
			/// </summary>
			InvalidDbStructure = 3, 
			/// <summary>
			/// There is a constant defined that has no assigned value in the configuration.
			/// </summary>
			MissingMicroflowConstant = 4, 
			/// <summary>
			/// The admin1 user has been reset, but requires a password and user name.
			/// </summary>
			Admin1 = 5, 
			/// <summary>
			/// The runtime is already started (StartupProcess.Status is Starting, Running or Stopping).
			/// </summary>
			InvalidState = 6, 
			/// <summary>
			/// There is no Development, Test, Acceptance or Production node set up. Use UpdateConfiguration to configure this.
			/// </summary>
			MissingDTAP = 7, 
			/// <summary>
			/// DtapMode is P (production) but no basepath is defined. Use UpdateConfiguration to set the base path.
			/// </summary>
			MissingBasePath = 8, 
			/// <summary>
			/// DtapMode is P (production) but no runtimepath is defined. Use UpdateConfiguration to set the runtime path.
			/// </summary>
			MissingRuntimePath = 9, 
			/// <summary>
			/// DtapMode is P (production) but no valid license key file.
			/// </summary>
			InvalidLicenseKeyFile = 10, 
			/// <summary>
			/// Security is disabled while the runtime is in production mode.
			/// </summary>
			SecurityDisabled = 11, 
			/// <summary>
			/// A custom startup action failed.
			/// </summary>
			StartupActionFailed = 12, 
			/// <summary>
			/// This license key does not allow using native mobile.
			/// </summary>
			NoMobileInLicenseKey = 13
		}
		
		/// <summary>
		/// The numbers must match the "synchronizationreason" values read in Start.
		/// </summary>
		public enum SynchronizationReason
		{
			ModelChanges = 1,
			LegacyMigration = 2,
			Migration = 3
		}

		/// <summary>
		/// Result of the start operation.
		/// </summary>
		public class StartResult
		{
			public StartResultType Type { get; set; }
			public string DatabaseName { get; set;}
			public SynchronizationReason SynchronizationReason { get; set; }
			public int NumberOfCommands { get; set; }
			public string[] Users { get; set; }
		}
		
		/// <summary>
		/// Property names match the JSON feedback keys, so Ddl_Commands keeps its underscore to
		/// bind to "ddl_commands".
		/// </summary>
		public class GetDdlCommandsResult
		{
			public int Count { get; set; }
			public string[] Ddl_Commands { get; set; }
		}
		
		public class AboutResult
		{
			public string Xasid { get; set; }
			public string Vendor { get; set; }
			public string Name { get; set; }
			public string Version { get; set; }
			public string Build { get; set; }
			public string Copyright { get; set; }
			public string Mode { get; set; }
		}
    }
}
