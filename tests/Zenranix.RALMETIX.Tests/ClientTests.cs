/*
 * Checks RALMETIXClient against a StandInRuntime that each test starts in a using block. Where a
 * test must see or shape the traffic on the wire, it adds a raw TcpListener or HttpListener. Most
 * tests depend on call order, because each step changes the runtime's configuration or state
 * before the next assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Zenranix.RALMETIX.Tests
{
	public class ClientTests
	{
		static readonly Dictionary<string, object> Development = new Dictionary<string, object> { { "DTAPMode", "D" } };

		[Fact]
		public void PingAnswersOnlyWithTheRightPassword()
		{
			using (var runtime = new StandInRuntime())
			{
				// The runtime's own password must ping true, and another password on the same URL
				// must give false rather than an exception.
				Assert.True(runtime.Client.Ping(2000));
				Assert.False(new RALMETIXClient(runtime.Client.BaseUrl, "wrong").Ping(2000));
			}
			// Nothing listens on a freshly free port, so Ping must give false.
			Assert.False(new RALMETIXClient("http://127.0.0.1:" + StandInRuntime.FreePort(), "secret").Ping(2000));

			// This listener answers one request with result 0 and null feedback, whatever password
			// arrives, so Ping must count that reply as success. The prefix ends in a slash
			// because HttpListener requires it.
			string url = "http://127.0.0.1:" + StandInRuntime.FreePort() + "/";
			using (var server = new HttpListener { Prefixes = { url } })
			{
				server.Start();
				server.BeginGetContext(result =>
				{
					var response = server.EndGetContext(result).Response;
					byte[] body = Encoding.UTF8.GetBytes("{\"result\": 0, \"feedback\": null}");
					response.OutputStream.Write(body, 0, body.Length);
					response.Close();
				}, null);
				Assert.True(new RALMETIXClient(url, "secret").Ping(2000));
			}
		}

		[Fact]
		public void LogSubscribersReceiveEventsAtOrAboveTheirLevel()
		{
			using (var runtime = new StandInRuntime())
			{
				var client = runtime.Client;
				// Port 0 lets the system pick a free port, which is read back from LocalEndpoint
				// for the json subscriber.
				var listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				string logFile = Path.Combine(runtime.BasePath, "runtime.log");
				client.CreateTcpJsonLogSubscriber("json", LogLevel.Warning, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
				client.CreateFileLogSubscriber("file", LogLevel.Info, logFile, 100, 2);
				// Blocks until the runtime connects for the json subscriber; a connection made
				// earlier waits in the listener's backlog.
				using (var connection = listener.AcceptTcpClient())
				{
					client.StartLogging();
					Assert.Equal("WARNING", client.GetLogLevels("json")["Core"]);
					client.SetLogLevel("json", "Debugger", "INFO");
					Assert.Equal("INFO", client.GetLogLevels("json")["Debugger"]);
					client.EnableDebugger("pw");
					client.UpdateConfiguration(Development);
					client.Start();
					client.Start();
					client.RemoveLogSubscriber("json");

					// ReadToEnd returns only once the runtime closes the socket after
					// RemoveLogSubscriber. Each array element wraps one event as the value of its
					// first property.
					var items = JArray.Parse(new StreamReader(connection.GetStream()).ReadToEnd()).Select(i => (JObject)((JProperty)i.First).Value).ToList();
					// Only two events pass the WARNING level. One is Debugger's INFO from
					// EnableDebugger, since that node was lowered to INFO for json. The other is
					// Core's ERROR refusing the second Start.
					Assert.Equal(new[] { "INFO", "ERROR" }, items.Select(i => (string)i["level"]));
					Assert.Equal(new[] { "Debugger", "Core" }, items.Select(i => (string)i["node"]));
					Assert.Equal("Start refused: The runtime is already running.", (string)items[1]["message"]);
					// The timestamp is milliseconds since the Unix epoch and must be at most one
					// minute old.
					Assert.InRange(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - (long)items[0]["timestampmillis"], 0, 60000);
				}
				// The INFO file subscriber keeps Core's start message that the json subscriber
				// filtered out.
				Assert.Contains("INFO Core - Logging started", File.ReadAllText(logFile));
				Assert.Throws<RALMETIXException>(() => client.GetLogLevels("json"));
			}
		}

		[Fact]
		public void StartDecodesEachResult()
		{
			using (var runtime = new StandInRuntime())
			{
				var client = runtime.Client;
				Assert.Equal(RALMETIXClient.StartResultType.MissingDTAP, client.Start().Type);

				client.UpdateConfiguration(new Dictionary<string, object> { { "DTAPMode", "P" }, { "BasePath", runtime.BasePath }, { "RuntimePath", "/opt/runtime" } });
				// Mode P with these paths must fail on the license key file.
				Assert.Equal(RALMETIXClient.StartResultType.InvalidLicenseKeyFile, client.Start().Type);

				client.UpdateConfiguration(new Dictionary<string, object> { { "DTAPMode", "D" } });
				// Back in mode D the model has one pending change. After the DDL commands run,
				// Start succeeds, and a further Start on the running runtime gives InvalidState.
				var result = client.Start();
				Assert.Equal(RALMETIXClient.StartResultType.InvalidDbStructure, result.Type);
				Assert.Equal(RALMETIXClient.SynchronizationReason.ModelChanges, result.SynchronizationReason);
				Assert.Equal(1, result.NumberOfCommands);

				client.ExecuteDdlCommands(client.GetDdlCommands(), runtime.BasePath);
				Assert.Equal(RALMETIXClient.StartResultType.Success, client.Start().Type);
				Assert.Equal(RALMETIXClient.StartResultType.InvalidState, client.Start().Type);
			}
		}

		[Fact]
		public void DdlCommandsAreAppliedAndLoggedToAtMostTenFiles()
		{
			using (var runtime = new StandInRuntime("{\"entities\": {\"Sales.Customer\": [\"Name\", \"Email\"]}}"))
			{
				var client = runtime.Client;
				client.UpdateConfiguration(new Dictionary<string, object> { { "DTAPMode", "D" }, { "BasePath", runtime.BasePath } });
				string logDir = Directory.CreateDirectory(Path.Combine(runtime.BasePath, "ddl")).FullName;
				// Twelve older log files whose names sort in the order written. With the new file
				// that makes 13, so the cap of ten drops the three that sort first and leaves the
				// one written at i = 3 in front.
				for (int i = 0; i < 12; i++)
					File.WriteAllText(Path.Combine(logDir, "202001" + (10 + i) + "_000000_database_commands.sql"), "");

				var commands = client.GetDdlCommands();
				Assert.Equal(1, commands.Count);
				Assert.Equal(new[] { "CREATE TABLE sales$customer (name, email)" }, commands.Commands);
				client.ExecuteDdlCommands(commands, logDir);

				var files = Directory.GetFiles(logDir).OrderBy(f => f).ToList();
				Assert.Equal(10, files.Count);
				Assert.EndsWith("20200113_000000_database_commands.sql", files[0]);
				// The new log file sorts last and holds exactly the executed commands; afterwards
				// no commands remain.
				Assert.Equal(commands.Commands, File.ReadAllLines(files[9]));
				Assert.Equal(0, client.GetDdlCommands().Count);
			}
		}

		[Fact]
		public void AdministrationActionsReachTheRuntime()
		{
			using (var runtime = new StandInRuntime())
			{
				var client = runtime.Client;
				Assert.Equal(RALMETIXClient.RuntimeStatus.Created, client.GetRuntimeStatus());
				client.UpdateConfiguration(new Dictionary<string, object> { { "DTAPMode", "T" }, { "DatabaseType", "POSTGRESQL" } });
				Assert.Equal("T", client.About().Mode);
				client.CreateAdminUser("pw1");
				client.UpdateAdminUser("admin", "pw2");
				client.EnableDebugger("pw");
				client.DisableDebugger();
				client.ReloadModel();
				// The call is refused while DatabaseType is POSTGRESQL, and the server message
				// names that type; after the switch to HSQLDB it passes.
				var refused = Assert.Throws<RALMETIXException>(() => client.StartHsqldbGui());
				Assert.Contains("POSTGRESQL", refused.ServerMessage);
				client.UpdateConfiguration(new Dictionary<string, object> { { "DatabaseType", "HSQLDB" } });
				client.StartHsqldbGui();

				client.Shutdown();
				Assert.True(runtime.HasExited);
				Assert.False(client.Ping(1000));
			}
		}
	}
}
