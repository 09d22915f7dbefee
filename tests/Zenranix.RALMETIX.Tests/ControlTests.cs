/*
 * Drives the WinForms controls and dialogs of the RALMETIX integration on shown forms: the log
 * grid, the runtime threads form, the database sync dialog, and the runtime and server controls.
 * It also checks the startup info reader. Context implements both control interfaces, counts
 * StartServer calls and lets a test decide what the toolbars may offer. A modal dialog is handled
 * by a Windows Forms Timer started before it opens; its Tick runs inside the dialog's message
 * loop, acts through CloseWhenDone and closes the dialog so that the blocking call returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenranix.ConsoleLog;
using Zenranix.Modeler.UIFramework;
using Zenranix.Modeler.Utility.Forms;

namespace Zenranix.RALMETIX.Tests
{
	public class ControlTests
	{
		class Context : IRuntimeControlContext, IAdminConsole
		{
			public event Action RuntimeLaunching;
			public bool CanStart;
			public bool ShowBrowse;
			public int Started;

			public void Launch()
			{
				RuntimeLaunching();
			}

			public bool ShowBrowseBuiltInDatabaseButton() { return ShowBrowse; }
			public bool CanStartServer() { return CanStart; }
			public void StartServer() { Started++; }
			/// <summary>
			/// Runs the action and then onFinish at once on the calling thread, so a click's
			/// effects are visible as soon as PerformClick returns.
			/// </summary>
			public void StartAction(string message, Action action, Action onFinish) { action(); onFinish(); }
			public string GetDdlCommandsLogDir() { return null; }
			public bool SupportsAdvancedActions() { return false; }
			public bool CanStopServer() { return false; }
			public void StopServer() { }
		}

		/// <summary>
		/// Adds the controls in reverse, so the first argument ends up last in the collection.
		/// WinForms docks from the end of the collection toward the start, so a Top-docked first
		/// control takes its strip before a later Fill control takes the rest.
		/// </summary>
		static Form Host(params Control[] controls)
		{
			var form = new Form { ClientSize = new Size(800, 500) };
			foreach (var control in controls.Reverse())
				form.Controls.Add(control);
			form.Show();
			return form;
		}

		[Fact]
		public void LoggingControlColoursLinesByLevelAndKeepsItsRowCap()
		{
			var logging = new RALMETIXLoggingControl { Dock = DockStyle.Fill };
			using (Host(logging))
			{
				logging.Init();
				for (int i = 0; i < 1005; i++)
					logging.AppendLogLine(new LogLine { Level = (LogLevel)(i % 6), Node = "Core", Message = "line " + i + "\nmore", TimeStamp = DateTime.Now });
				var grid = StandInRuntime.Find<DataGridView>(logging);

				Assert.True(StandInRuntime.Wait(() => grid.RowCount == 1001 && Messages(grid, 4).Last() == "line 1004 (...)"));
				Assert.Equal("line 4 (...)", Messages(grid, 4)[0]);
				// Level 4 shows as red text, level 3 as dark orange, level 5 as white on red, and
				// level 0 as black.
				Assert.Equal(Color.Red, grid.Rows[0].DefaultCellStyle.ForeColor);
				Assert.Equal(Color.DarkOrange, grid.Rows[5].DefaultCellStyle.ForeColor);
				Assert.Equal(Color.White, grid.Rows[7].DefaultCellStyle.ForeColor);
				Assert.Equal(Color.Red, grid.Rows[7].DefaultCellStyle.BackColor);
				Assert.Equal(Color.Black, grid.Rows[8].DefaultCellStyle.ForeColor);
			}
		}

		[Fact]
		public void CopyingALogLinePutsMessageAndStackTraceOnTheClipboard()
		{
			new LogLine { Message = "Failed", Cause = "at A.B()" }.CopyDetailsToClipboard();
			Assert.Equal("Failed" + Environment.NewLine + "at A.B()", Clipboard.GetText());
		}

		[Fact]
		public void RuntimeThreadsShowInactiveThreadsOnRequestAndTheSelectedStack()
		{
			// Three threads and a status entry. Worker's first frame is java.lang.Object.wait,
			// while idle has no frames at all.
			var feedback = JObject.Parse("{\"main\": [\"A.run\", \"A.main\"], \"worker\": [\"java.lang.Object.wait(Native Method)\", \"B.run\"], \"idle\": [], \"status\": \"ok\"}");
			var seen = new List<string>();
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				timer.Stop();
				CloseWhenDone("Runtime threads", form =>
				{
					var threads = StandInRuntime.Find<DataGridView>(form);
					// The stack grid is reached by its place in the control tree, while Find
					// serves for the threads grid.
					var stack = form.Controls[0].Controls[1].Controls[0].Controls.OfType<DataGridView>().Single();
					// In turn, seen records four things. First come the default threads, main and
					// idle, with worker left out. Then come all three once the check box is
					// ticked. Next is worker's stack with only row 1 selected. Last is an empty
					// stack once row 0 is selected beside it, since two selected threads show no
					// stack.
					seen.Add(string.Join(",", Messages(threads, 0)));
					StandInRuntime.Find<CheckBox>(form).Checked = true;
					seen.Add(string.Join(",", Messages(threads, 0)));
					threads.ClearSelection();
					threads.Rows[1].Selected = true;
					seen.Add(string.Join(",", Messages(stack, 0)));
					threads.Rows[0].Selected = true;
					seen.Add(string.Join(",", Messages(stack, 0)));
				});
			};
			timer.Start();
			FormSpecUtil.ShowDialog(new RuntimeThreadsForm(feedback));

			Assert.Equal(new[] { "main,idle", "main,worker,idle", "java.lang.Object.wait(Native Method),B.run", "" }, seen);
		}

		static List<string> Messages(DataGridView grid, int column)
		{
			return grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[column].Value).ToList();
		}

		[Fact]
		public void StartupInfoTakesTheValuesOfTheModelConfiguration()
		{
			// A new temporary folder with no model/config.json yet, so the first call keeps the
			// port argument and gets no configuration.
			string basePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			var plain = StartupInfoProvider.GetStartupInfo("/rt", 8080, "*", basePath, StartupMode.Console);
			Assert.Equal(8080, plain.RuntimePort);
			Assert.Empty(plain.Configuration);

			Directory.CreateDirectory(Path.Combine(basePath, "model"));
			File.WriteAllText(Path.Combine(basePath, "model", "config.json"), "{\"RuntimePort\": 9090, \"Configuration\": {\"DatabaseType\": \"HSQLDB\"}, \"Constants\": {\"A.B\": \"x\"}}");
			var configured = StartupInfoProvider.GetStartupInfo("/rt", 8080, "*", basePath, StartupMode.Console);
			// The folder is deleted before the assertions so that it goes even when one of them
			// fails. The file's port then overrides the argument, while path and mode come from
			// the arguments.
			Directory.Delete(basePath, true);

			Assert.Equal(9090, configured.RuntimePort);
			Assert.Equal("/rt", configured.RuntimePath);
			Assert.Equal(StartupMode.Console, configured.StartupMode);
			Assert.Equal("HSQLDB", configured.Configuration["DatabaseType"]);
			Assert.Equal("x", configured.Constants["A.B"]);
		}

		[Fact]
		public void SyncDbDialogExplainsTheReasonAndShowsTheCommandsOnRequest()
		{
			using (var runtime = new StandInRuntime())
			{
				runtime.Client.UpdateConfiguration(new Dictionary<string, object> { { "BasePath", runtime.BasePath } });
				var commands = runtime.Client.GetDdlCommands();
				var messages = new List<string>();
				// Collects one label text per SynchronizationReason in value order; the test
				// expects three distinct texts, the first naming domain model changes.
				foreach (RALMETIXClient.SynchronizationReason reason in Enum.GetValues(typeof(RALMETIXClient.SynchronizationReason)))
				{
					using (var dialog = new SyncDbDialog(commands, reason, 7))
						messages.Add(StandInRuntime.Find<Label>(dialog).Text);
				}
				Assert.Equal(3, messages.Distinct().Count());
				Assert.Contains("domain model changes", messages[0]);
				Assert.Contains("2.x", messages[1]);

				// The group caption takes the count passed to the dialog, here 7. Details shows
				// the group and makes the dialog 375 pixels taller.
				using (var dialog = new SyncDbDialog(commands, RALMETIXClient.SynchronizationReason.ModelChanges, 7))
				{
					dialog.Show();
					var group = StandInRuntime.Find<GroupBox>(dialog);
					var details = StandInRuntime.Find<Button>(dialog, "btnDetails");
					int collapsed = dialog.Height;
					Assert.Equal("Database commands (7)", group.Text);
					Assert.False(group.Visible);
					details.PerformClick();
					Assert.True(group.Visible);
					Assert.Equal(collapsed + 375, dialog.Height);
					Assert.Equal("CREATE TABLE sales$customer (name)", StandInRuntime.Find<RALMETIXTextBox>(dialog).Lines[0]);
					string file = Path.Combine(runtime.BasePath, "saved.sql");
					// The save dialog opens modally from the click below. This Timer replaces its
					// file name box's default, ddl_commands.sql, with a full path and presses
					// Save, so the file can be read as soon as the click returns.
					var timer = new Timer { Interval = 300 };
					timer.Tick += (s, e) =>
					{
						timer.Stop();
						CloseWhenDone("Save DDL Commands", fileDialog =>
						{
							StandInRuntime.All(fileDialog).OfType<ComboBox>().Single(c => c.Text == "ddl_commands.sql").Text = file;
							StandInRuntime.All(fileDialog).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
						});
					};
					timer.Start();
					StandInRuntime.Find<Button>(dialog, "btnSaveToFile").PerformClick();
					Assert.Equal("CREATE TABLE sales$customer (name)", File.ReadAllLines(file)[0]);
					details.PerformClick();
					Assert.False(group.Visible);
					Assert.Equal(collapsed, dialog.Height);

				}
			}
		}

		/// <summary>
		/// Runs the check on the open modal dialog with this title, which is closed afterwards
		/// even when the check fails, so that the test cannot hang.
		/// </summary>
		static void CloseWhenDone(string title, Action<Form> check)
		{
			var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title);
			// Exceptions from the check are dropped, so a failure inside it shows up in the
			// caller's later assertions on what the check recorded or saved.
			try
			{
				check(form);
			}
			catch (Exception)
			{
			}
			finally
			{
				if (form != null && !form.IsDisposed)
					form.Close();
			}
		}

		[Fact]
		public void RuntimeControlFollowsItsContextAndShowsTheRuntimeLog()
		{
			using (var runtime = new StandInRuntime())
			{
				var context = new Context { ShowBrowse = true };
				var runtimeControl = new RALMETIXRuntimeControl { Dock = DockStyle.Fill };
				using (Host(runtimeControl))
				{
					runtimeControl.Init(context, ControllerTests.Controller(new ControllerTests.AnsweringHandler(true)));
					var items = StandInRuntime.Find<ToolStrip>(runtimeControl).Items;
					var grid = StandInRuntime.Find<DataGridView>(runtimeControl);
					// Before AttachTo the Start button stays disabled while CanStart is false. The
					// browse button stays hidden although ShowBrowse is true, and shows only after
					// attaching.
					Assert.False(items["btnStart"].Enabled);
					Assert.False(items["btnBrowseBuiltInDatabase"].Visible);

					context.CanStart = true;
					runtimeControl.ShowProgressIndicator("Working...");
					Assert.True(items["lblProgress"].Visible);
					Assert.Equal("Working...", items["lblProgress"].Text);
					// With CanStart now true, the click reaches Context.StartServer once.
					items["btnStart"].PerformClick();
					Assert.Equal(1, context.Started);
					runtimeControl.HideProgressIndicator();
					Assert.False(items["lblProgress"].Visible);

					runtimeControl.AttachTo(runtime.Client);
					Assert.True(runtimeControl.IsAttached);
					Assert.True(items["btnBrowseBuiltInDatabase"].Visible);

					bool done = false;
					// The wait lasts until the completion callback has run and the runtime's start
					// message is in the grid.
					runtimeControl.PerformStartup(runtime.StartupInfo(), () => done = true);
					Assert.True(StandInRuntime.Wait(() => done && Messages(grid, 4).Contains("Runtime started in mode D with database default")));
					int rows = grid.RowCount;
					// Raising RuntimeLaunching must add exactly one row, with no Tag.
					context.Launch();
					Assert.Equal(rows + 1, grid.RowCount);
					Assert.Null(grid.Rows[rows].Tag);
					items["btnBrowseBuiltInDatabase"].PerformClick();
					Assert.True(StandInRuntime.Wait(() => Messages(grid, 4).Contains("Database manager opened for database default")));
				}
			}
		}

		[Fact]
		public void ServerControlAttachesTheRuntimeControlAndStartsTheRuntimeOnlyWhenTheRuntimeAnswers()
		{
			using (var runtime = new StandInRuntime())
			{
				var errors = new List<string>();
				// Collects dialog texts instead of showing message boxes, which would block the
				// test.
				Dialogs.Handler = (owner, text, icon) => errors.Add(text);
				var context = new Context();
				var runtimeControl = new RALMETIXRuntimeControl { Dock = DockStyle.Fill };
				var serverControl = new RALMETIXServerControl { Dock = DockStyle.Top };
				using (Host(serverControl, runtimeControl))
				{
					runtimeControl.Init(context, ControllerTests.Controller(new ControllerTests.AnsweringHandler(true)));
					serverControl.Init(context, runtimeControl);
					var items = StandInRuntime.Find<ToolStrip>(serverControl).Items;
					var performStartup = items["btnPerformStartup"];
					// btnUberstartup opens the connect form modally. A Timer set beforehand fills
					// the first text box with the runtime URL and the last with the given
					// password, then presses the accept button.
					Action<string> connectStart = password =>
					{
						var timer = new Timer { Interval = 100 };
						timer.Tick += (s, e) =>
						{
							timer.Stop();
							var form = Application.OpenForms.OfType<ConnectForm>().Single();
							StandInRuntime.All(form).OfType<TextBox>().First().Text = runtime.Client.BaseUrl;
							StandInRuntime.All(form).OfType<TextBox>().Last().Text = password;
							form.AcceptButton.PerformClick();
						};
						timer.Start();
						items["btnUberstartup"].PerformClick();
					};

					connectStart("wrong");
					Assert.Equal(0, context.Started);

					serverControl.ConnectTo(runtime.Client.BaseUrl, "wrong");
					// Each failed connect adds the same message, one from connectStart and one
					// from ConnectTo. Nothing is attached and the startup button stays disabled.
					Assert.Equal(Enumerable.Repeat("Unable to connect to " + runtime.Client.BaseUrl, 2), errors);
					Assert.False(runtimeControl.IsAttached);
					Assert.False(performStartup.Enabled);

					// The right password attaches the runtime control and enables startup without
					// starting the server. Only the startup button, or a connect through
					// btnUberstartup, starts it.
					serverControl.ConnectTo(runtime.Client.BaseUrl, StandInRuntime.Password);
					Assert.True(runtimeControl.IsAttached);
					Assert.True(performStartup.Enabled);
					Assert.Equal(runtime.Client.BaseUrl, serverControl.Client.BaseUrl);
					Assert.Equal(0, context.Started);
					performStartup.PerformClick();
					Assert.Equal(1, context.Started);
					connectStart(StandInRuntime.Password);
					Assert.Equal(2, context.Started);
				}
			}
		}
	}
}
