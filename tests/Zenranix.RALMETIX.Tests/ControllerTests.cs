/*
 * Tests drive a RuntimeController against a separate runtime process started per test. They check
 * that Start asks the startup handler before synchronising the database, forwards the runtime's
 * log lines through LogLineReceived, reports each refusal as a StartupFailedException with a
 * reason, and that Stop ends the process. Every test connects the controller to the process's
 * client before calling Start, and the handler's fixed answer decides whether synchronisation goes
 * ahead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenranix.Modeler.RALMETIXGui;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Logging;

namespace Zenranix.RALMETIX.Tests
{
	public class ControllerTests
	{
		/// <summary>
		/// Records how many commands it was asked about and always returns the answer it was built
		/// with; AskedCommands stays -1 until the question comes, so "never asked" differs from
		/// "asked about zero".
		/// </summary>
		internal class AnsweringHandler : StartupHandler
		{
			readonly bool answer;
			public int AskedCommands = -1;

			public AnsweringHandler(bool answer)
			{
				this.answer = answer;
			}

			public override bool AskToSynchronizeDatabase(DdlCommands ddlCommands, RALMETIXClient.SynchronizationReason reason, int numberOfCommands)
			{
				AskedCommands = numberOfCommands;
				return answer;
			}
		}

		/// <summary>
		/// One LogManager is shared by the startup manager and its file system.
		/// </summary>
		internal static RuntimeController Controller(StartupHandler handler)
		{
			var logManager = new LogManager();
			return new RuntimeController(new StartupManager(handler, new FileSystem(logManager), logManager), new TcpJsonLogSubscriberFactory());
		}

		[Fact]
		public void StartSynchronizesTheDatabaseAndPassesTheLogOn()
		{
			// The model declares one entity and one constant; the constant needs a value or Start
			// fails, as the next test shows.
			using (var runtime = new StandInRuntime("{\"entities\": {\"Sales.Customer\": [\"Name\"]}, \"constants\": [\"Sales.Greeting\"]}"))
			{
				var handler = new AnsweringHandler(true);
				var controller = Controller(handler);
				var lines = new List<LogLine>();
				// The list is locked because the test reads it while polling, possibly while lines
				// are still arriving.
				controller.LogLineReceived += line => { lock (lines) lines.Add(line); };
				controller.Connect(runtime.Client);
				var startupInfo = runtime.StartupInfo();
				startupInfo.Constants["Sales.Greeting"] = "Hello";
				startupInfo.AdminPassword = "pw";

				controller.Start(startupInfo, LogLevel.Info);

				// Answering true to the single question about one command is what lets the runtime
				// reach Running.
				Assert.Equal(1, handler.AskedCommands);
				Assert.Equal(RALMETIXClient.RuntimeStatus.Running, runtime.Client.GetRuntimeStatus());
				// Synchronising writes exactly one file under
				// deployment/log/database_synchronization in the base path.
				Assert.Single(Directory.GetFiles(Path.Combine(runtime.BasePath, "deployment", "log", "database_synchronization")));
				// The start message can arrive after Start returns, so the test polls for it
				// before checking the other lines.
				Assert.True(StandInRuntime.Wait(() => { lock (lines) return lines.Any(l => l.Message == "Runtime started in mode D with database default"); }));
				lock (lines)
				{
					Assert.Contains(lines, l => l.Message == "Admin user created");
					Assert.Contains(lines, l => l.Level == LogLevel.Warning && l.Node == "Core" && l.Message.StartsWith("The database structure does not match"));
					// Info was requested, so no line below Info may come through.
					Assert.DoesNotContain(lines, l => l.Level < LogLevel.Info);
				}
			}
		}

		[Fact]
		public void StartFailsWithAReasonWhenTheRuntimeRefuses()
		{
			using (var runtime = new StandInRuntime("{\"entities\": {\"Sales.Customer\": [\"Name\"]}, \"constants\": [\"Sales.Greeting\"]}"))
			{
				var handler = new AnsweringHandler(false);
				var controller = Controller(handler);
				controller.Connect(runtime.Client);

				// Three refusals in turn against the same runtime, beginning with the constant
				// left without a value.
				var missingConstant = Assert.Throws<StartupFailedException>(() => controller.Start(runtime.StartupInfo(), LogLevel.Info));
				Assert.Equal("a constant has no value", missingConstant.GetReason());

				var startupInfo = runtime.StartupInfo();
				startupInfo.Constants["Sales.Greeting"] = "Hello";
				// With the constant set, the handler declines; the single command then stays
				// pending on the runtime.
				var declined = Assert.Throws<StartupFailedException>(() => controller.Start(startupInfo, LogLevel.Info));
				Assert.Equal("the database was not synchronized with the domain model", declined.GetReason());
				Assert.Equal(1, runtime.Client.GetDdlCommands().Count);

				// Production mode fails on the licence check, and after all three failures the
				// runtime is still only Created.
				var licence = Assert.Throws<StartupFailedException>(() => controller.Start(runtime.StartupInfo(StartupMode.Production), LogLevel.Info));
				Assert.Equal("the license key file is not valid", licence.GetReason());
				Assert.Equal(RALMETIXClient.RuntimeStatus.Created, runtime.Client.GetRuntimeStatus());
			}
		}

		[Fact]
		public void StopShutsTheRuntimeDownAndDisconnects()
		{
			using (var runtime = new StandInRuntime())
			{
				var controller = Controller(new AnsweringHandler(true));
				controller.Connect(runtime.Client);
				controller.Start(runtime.StartupInfo(), LogLevel.Info);

				controller.Stop();

				// HasExited waits up to 5 s for the process, and the ping gets 1 s to go
				// unanswered.
				Assert.False(controller.IsConnected);
				Assert.True(runtime.HasExited);
				Assert.False(runtime.Client.Ping(1000));
			}
		}
	}
}
