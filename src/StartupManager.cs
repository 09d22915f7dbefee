/*
 * Pushes the app container settings, the configuration and, when a password is given, an admin
 * user to a connected client, then starts the runtime. While the runtime reports an invalid
 * database structure, it fetches the DDL commands and asks the StartupHandler if the StartupInfo
 * requires it. It then runs the commands with a log folder under the base path and starts again.
 * Any result other than success becomes a StartupFailedException whose reason comes from
 * GetReason.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenranix.Modeler.RALMETIXGui;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Logging;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Configures and starts a connected runtime, synchronizing its database when the runtime asks
	/// for it. Every result but success ends in StartupFailedException.
	/// </summary>
	public class StartupManager
	{
		const string LOG_NODE = "StartupManager";

		readonly StartupHandler startupHandler;
		readonly LogManager logManager;

		public StartupManager(StartupHandler startupHandler, FileSystem fileSystem, LogManager logManager)
		{
			this.startupHandler = startupHandler;
			this.logManager = logManager;
		}

		public void Start(RALMETIXClient client, StartupInfo startupInfo)
		{
			client.UpdateAppContainerConfiguration(startupInfo.RuntimePort, startupInfo.RuntimeListenAddresses);
			client.UpdateConfiguration(CreateConfiguration(startupInfo));
			if (!string.IsNullOrEmpty(startupInfo.AdminPassword))
			{
				client.CreateAdminUser(startupInfo.AdminPassword);
			}

			var result = client.Start();
			// A migration may need more than one round of commands, so this repeats until the
			// structure is accepted.
			while (result.Type == RALMETIXClient.StartResultType.InvalidDbStructure)
			{
				DdlCommands ddlCommands = client.GetDdlCommands();
				// When AskToSyncDatabase is false, the commands run without a dialog; a refusal
				// ends startup.
				if (startupInfo.AskToSyncDatabase && !startupHandler.AskToSynchronizeDatabase(ddlCommands, result.SynchronizationReason, result.NumberOfCommands))
				{
					throw new StartupFailedException("the database was not synchronized with the domain model");
				}
				logManager.Log(LOG_NODE, "Executing " + ddlCommands.Count + " database commands");
				// The log folder BasePath/deployment/log/database_synchronization is created
				// before each execution.
				client.ExecuteDdlCommands(ddlCommands, GetDdlCommandsLogDir(startupInfo.BasePath));
				result = client.Start();
			}

			if (result.Type != RALMETIXClient.StartResultType.Success)
			{
				throw new StartupFailedException(GetReason(result));
			}
			logManager.Log(LOG_NODE, "Runtime started");
		}

		static Dictionary<string, object> CreateConfiguration(StartupInfo startupInfo)
		{
			var config = new Dictionary<string, object>();
			// Only the first letter of the mode's name is sent, so a mode named Test gives "T".
			config["DTAPMode"] = startupInfo.StartupMode.ToString().Substring(0, 1);
			config["BasePath"] = startupInfo.BasePath;
			config["RuntimePath"] = startupInfo.RuntimePath;
			// The constants are copied into a new dictionary so that their values are typed as
			// object.
			config["MicroflowConstants"] = startupInfo.Constants.ToDictionary(c => c.Key, c => (object)c.Value);
			// Entries from startupInfo.Configuration are written last, so a key such as BasePath
			// given there overrides the value set above.
			foreach (var entry in startupInfo.Configuration)
			{
				config[entry.Key] = entry.Value;
			}
			return config;
		}

		static string GetDdlCommandsLogDir(string basePath)
		{
			string dir = Path.Combine(basePath, "deployment", "log", "database_synchronization");
			// Creates the folder if it is missing and does nothing if it exists.
			Directory.CreateDirectory(dir);
			return dir;
		}

		static string GetReason(RALMETIXClient.StartResult result)
		{
			switch (result.Type)
			{
				case RALMETIXClient.StartResultType.NoExistingDb:
					return "the database '" + result.DatabaseName + "' does not exist";
				case RALMETIXClient.StartResultType.MissingMicroflowConstant:
					return "a constant has no value";
				case RALMETIXClient.StartResultType.Admin1:
					// The users are joined with commas, as in "for users a, b".
					return "the administrator account must be set up again for users " + string.Join(", ", result.Users);
				case RALMETIXClient.StartResultType.InvalidState:
					return "the runtime is already running";
				case RALMETIXClient.StartResultType.MissingDTAP:
					return "no DTAP mode was set";
				case RALMETIXClient.StartResultType.MissingBasePath:
					return "no base path was set";
				case RALMETIXClient.StartResultType.MissingRuntimePath:
					return "no runtime path was set";
				case RALMETIXClient.StartResultType.InvalidLicenseKeyFile:
					return "the license key file is not valid";
				case RALMETIXClient.StartResultType.SecurityDisabled:
					return "security is disabled in production mode";
				case RALMETIXClient.StartResultType.StartupActionFailed:
					return "a startup action failed";
				case RALMETIXClient.StartResultType.NoMobileInLicenseKey:
					return "the license key does not allow native mobile";
				// Any other result gives the result type's name after "result ".
				default:
					return "result " + result.Type;
			}
		}
	}
}
