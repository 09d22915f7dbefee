// Part of the runtime stand-in: the state it keeps and the admin actions it answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RuntimeStandIn
{
	/// <summary>
	/// The model is BasePath/model/model.json: {"entities": {"Module.Entity": ["Attribute", ...]},
	/// "constants": ["Module.Constant", ...]}. The database is
	/// BasePath/data/database/DatabaseName.json: {"module$entity": ["attribute", ...]}.
	/// </summary>
	class Runtime
	{
		static readonly string[] Nodes = { "Core", "ConnectionBus", "Debugger" };

		readonly Dictionary<string, LogSubscriber> subscribers = new Dictionary<string, LogSubscriber>();
		readonly string xasId = Guid.NewGuid().ToString();
		JObject appContainer = new JObject();
		readonly JObject configuration = new JObject();
		readonly JObject adminUser = new JObject();
		string status = "created";
		bool loggingStarted;

		public bool ShutdownRequested { get; private set; }

		public JObject Execute(string action, JObject p)
		{
			try
			{
				switch (action)
				{
					case "echo":
						return Answer(0, "", new JObject { ["echo"] = p["echo"] });
					case "about":
						return Answer(0, "", new JObject {
							["name"] = "Runtime stand-in",
							["version"] = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
							["mode"] = Config("DTAPMode"),
							["xasid"] = xasId });
					case "runtime_status":
						return Answer(0, "", new JObject { ["status"] = status });
					case "update_appcontainer_configuration":
						appContainer = p;
						Log("Core", Level.INFO, "App container configured for port " + p["runtime_port"]);
						return Answer(0);
					case "update_configuration":
						configuration.Merge(p);
						Log("Core", Level.INFO, "Configuration received: " + string.Join(", ", p.Properties().Select(c => c.Name)));
						return Answer(0);
					case "create_admin_user":
					case "update_admin_user":
						adminUser.Merge(p);
						Log("Core", Level.INFO, "Admin user " + (action == "create_admin_user" ? "created" : "updated"));
						return Answer(0);
					case "create_log_subscriber":
						return CreateLogSubscriber(p);
					case "start_logging":
						loggingStarted = true;
						Log("Core", Level.INFO, "Logging started");
						return Answer(0);
					case "get_log_settings":
						var subscriber = Subscriber(p["subscriber"]);
						return Answer(0, "", new JObject(Nodes.Select(n => new JProperty(n, subscriber.LevelOf(n).ToString()))));
					case "set_log_level":
						Subscriber(p["subscriber"]).NodeLevels[(string)p["node"]] = ParseLevel(p["level"]);
						return Answer(0);
					case "remove_log_subscriber":
						Subscriber(p["name"]).Close();
						subscribers.Remove((string)p["name"]);
						return Answer(0);
					case "start":
						return Start();
					case "get_ddl_commands":
						var commands = DdlCommands(LoadModel(), LoadDatabase());
						return Answer(0, "", new JObject { ["count"] = commands.Count, ["ddl_commands"] = new JArray(commands) });
					case "execute_ddl_commands":
						return ExecuteDdlCommands();
					case "start_hsqldb_gui":
						string databaseType = Config("DatabaseType");
						if (databaseType != null && databaseType != "HSQLDB")
							return Answer(1, "The database manager is only available for the built-in database, not for " + databaseType + ".");
						Log("Core", Level.INFO, "Database manager opened for database " + DatabaseName());
						return Answer(0);
					case "start_query_tester":
						Log("Core", Level.INFO, "Query tester started");
						return Answer(0);
					case "enable_debugger":
						Log("Debugger", Level.INFO, "Debugger enabled");
						return Answer(0);
					case "disable_debugger":
						Log("Debugger", Level.INFO, "Debugger disabled");
						return Answer(0);
					case "reload_model":
						Log("Core", Level.INFO, "Model reloaded: " + LoadModel().Entities.Count + " entities");
						return Answer(0);
					case "get_all_thread_stack_traces":
						var frames = new StackTrace().GetFrames().Select(f => f.GetMethod().DeclaringType.FullName + "." + f.GetMethod().Name);
						return Answer(0, "", new JObject { [Thread.CurrentThread.Name] = new JArray(frames) });
					case "shutdown":
						Log("Core", Level.INFO, "Shutting down");
						foreach (var s in subscribers.Values)
							s.Close();
						ShutdownRequested = true;
						return Answer(0);
					default:
						return Answer(1, "Unknown action: " + action);
				}
			}
			catch (Exception e)
			{
				Log("Core", Level.ERROR, "Action " + action + " failed: " + e.Message, e.ToString());
				var answer = Answer(1, e.Message);
				answer["cause"] = e.ToString();
				return answer;
			}
		}

		static JObject Answer(int result, string message = "", JObject feedback = null)
		{
			return new JObject { ["result"] = result, ["message"] = message, ["feedback"] = feedback ?? new JObject() };
		}

		string Config(string key)
		{
			string value = (string)configuration[key];
			return string.IsNullOrEmpty(value) ? null : value;
		}

		static Level ParseLevel(JToken level)
		{
			return (Level)Enum.Parse(typeof(Level), (string)level, true);
		}

		LogSubscriber Subscriber(JToken name)
		{
			LogSubscriber subscriber;
			if (!subscribers.TryGetValue((string)name, out subscriber))
				throw new ArgumentException("There is no log subscriber named " + name + ".");
			return subscriber;
		}

		void Log(string node, Level level, string message, string cause = null)
		{
			if (!loggingStarted)
				return;
			var e = new LogEvent { Node = node, Level = level, Message = message, Cause = cause };
			foreach (var subscriber in subscribers.Values)
				subscriber.Write(e);
		}

		JObject CreateLogSubscriber(JObject p)
		{
			string name = (string)p["name"];
			if (subscribers.ContainsKey(name))
				return Answer(1, "A log subscriber named " + name + " already exists.");
			LogSubscriber subscriber;
			switch ((string)p["type"])
			{
				case "console":
					subscriber = new ConsoleSubscriber();
					break;
				case "file":
					subscriber = new FileSubscriber((string)p["filename"], (int)p["max_size"], (int)p["max_rotate"]);
					break;
				case "tcpjson":
					subscriber = new TcpJsonSubscriber((string)p["host"], (int)p["port"]);
					break;
				default:
					return Answer(1, "Unknown log subscriber type: " + p["type"]);
			}
			subscriber.AutoSubscribe = ParseLevel(p["autosubscribe"]);
			subscribers.Add(name, subscriber);
			Log("Core", Level.DEBUG, "Log subscriber " + name + " created");
			return Answer(0);
		}

		JObject Start()
		{
			if (status == "running")
				return Refuse(6, "The runtime is already running.");
			string mode = Config("DTAPMode");
			if (mode == null)
				return Refuse(7, "No DTAP mode was configured.");
			if (mode == "P")
			{
				if (Config("BasePath") == null)
					return Refuse(8, "No base path was configured for production.");
				if (Config("RuntimePath") == null)
					return Refuse(9, "No runtime path was configured for production.");
				Log("Core", Level.CRITICAL, "No valid license key file was found", Environment.StackTrace);
				return Refuse(10, "No valid license key file.");
			}
			var constants = configuration["MicroflowConstants"] as JObject ?? new JObject();
			var model = LoadModel();
			string missing = model.Constants.FirstOrDefault(c => string.IsNullOrEmpty((string)constants[c]));
			if (missing != null)
				return Refuse(4, "Constant " + missing + " has no value.");
			int count = DdlCommands(model, LoadDatabase()).Count;
			if (count > 0)
			{
				Log("Core", Level.WARNING, "The database structure does not match the domain model: " + count + " commands needed");
				return Answer(3, "", new JObject { ["synchronizationreason"] = 1, ["numberofcommands"] = count });
			}
			status = "running";
			Log("Core", Level.INFO, "Runtime started in mode " + mode + " with database " + DatabaseName());
			return Answer(0);
		}

		JObject Refuse(int result, string message)
		{
			Log("Core", Level.ERROR, "Start refused: " + message);
			return Answer(result, message);
		}

		class Model
		{
			public Dictionary<string, List<string>> Entities = new Dictionary<string, List<string>>();
			public List<string> Constants = new List<string>();
		}

		Model LoadModel()
		{
			string basePath = Config("BasePath");
			string path = basePath == null ? null : Path.Combine(basePath, "model", "model.json");
			return path != null && File.Exists(path) ? JsonConvert.DeserializeObject<Model>(File.ReadAllText(path)) : new Model();
		}

		string DatabaseName()
		{
			return Config("DatabaseName") ?? "default";
		}

		string DatabasePath()
		{
			return Path.Combine(Config("BasePath") ?? ".", "data", "database", DatabaseName() + ".json");
		}

		Dictionary<string, List<string>> LoadDatabase()
		{
			string path = DatabasePath();
			return File.Exists(path)
				? JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(File.ReadAllText(path))
				: new Dictionary<string, List<string>>();
		}

		static List<string> DdlCommands(Model model, Dictionary<string, List<string>> database)
		{
			var commands = new List<string>();
			foreach (var entity in model.Entities)
			{
				string table = entity.Key.ToLowerInvariant().Replace('.', '$');
				var columns = entity.Value.Select(a => a.ToLowerInvariant());
				List<string> existing;
				if (!database.TryGetValue(table, out existing))
					commands.Add("CREATE TABLE " + table + " (" + string.Join(", ", columns) + ")");
				else
					commands.AddRange(columns.Except(existing).Select(c => "ALTER TABLE " + table + " ADD COLUMN " + c));
			}
			return commands;
		}

		JObject ExecuteDdlCommands()
		{
			var database = LoadDatabase();
			foreach (string command in DdlCommands(LoadModel(), database))
			{
				var create = Regex.Match(command, @"^CREATE TABLE (\S+) \((.*)\)$");
				var alter = Regex.Match(command, @"^ALTER TABLE (\S+) ADD COLUMN (\S+)$");
				if (create.Success)
					database[create.Groups[1].Value] = create.Groups[2].Value.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries).ToList();
				else
					database[alter.Groups[1].Value].Add(alter.Groups[2].Value);
				Log("ConnectionBus", Level.INFO, "Executed: " + command);
			}
			string path = DatabasePath();
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonConvert.SerializeObject(database, Formatting.Indented));
			return Answer(0);
		}
	}
}
