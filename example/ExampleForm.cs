/*
 * Hosts the library's server and runtime controls in one window and acts as their context. The
 * runtime control gets a RuntimeController built here, and its Start button calls StartServer.
 * StartServer raises RuntimeLaunching, then hands a StartupInfo built from the command line to the
 * runtime control. Stopping the runtime is not offered.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zenranix.Modeler.RALMETIXGui;
using Zenranix.Modeler.UIFramework;
using Zenranix.Modeler.UIFramework.Windows;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Logging;

namespace Zenranix.RALMETIX.Example
{
	/// <summary>
	/// A host for the library's controls: the server control connects to a running runtime, the
	/// runtime control starts it and shows its log.
	/// Usage: Example.exe runtimePath runtimePort basePath
	/// </summary>
	class ExampleForm : Form, IAdminConsole, IRuntimeControlContext
	{
		readonly string runtimePath;
		readonly int runtimePort;
		readonly string basePath;
		readonly RALMETIXServerControl serverControl = new RALMETIXServerControl { Dock = DockStyle.Top };
		readonly RALMETIXRuntimeControl runtimeControl = new RALMETIXRuntimeControl { Dock = DockStyle.Fill };

		public event Action RuntimeLaunching;

		[STAThread]
		static void Main(string[] args)
		{
			DialogHandlersUtil.RegisterDialogHandlers();
			Application.EnableVisualStyles();
			// Expects three arguments: fewer make args throw IndexOutOfRangeException, and a port
			// that is not an integer makes int.Parse throw.
			Application.Run(new ExampleForm(args[0], int.Parse(args[1]), args[2]));
		}

		ExampleForm(string runtimePath, int runtimePort, string basePath)
		{
			this.runtimePath = runtimePath;
			this.runtimePort = runtimePort;
			this.basePath = basePath;
			Text = "Runtime example";
			ClientSize = new Size(900, 500);
			// The Fill control is added before the Top one because docking is laid out from the
			// last added control, so the server control takes the top strip and the runtime
			// control the rest.
			Controls.Add(runtimeControl);
			Controls.Add(serverControl);
			var logManager = new LogManager();
			// The constructor runs on the thread that then runs the message loop, which is the
			// thread StartupHandler must be created on; one LogManager is shared by the file
			// system and the startup manager.
			runtimeControl.Init(this, new RuntimeController(new StartupManager(new StartupHandler(), new FileSystem(logManager), logManager),
				new TcpJsonLogSubscriberFactory()));
			// The runtime control is initialized first, since it is passed to the server control.
			serverControl.Init(this, runtimeControl);
		}

		public void StartAction(string message, Action action, Action onFinish)
		{
			runtimeControl.ShowProgressIndicator(message);
			Background.Do(action,
				() =>
				{
					runtimeControl.HideProgressIndicator();
					if (onFinish != null)
						onFinish();
				},
				e =>
				{
					runtimeControl.HideProgressIndicator();
					Dialogs.Error(this, e.Message);
				});
		}

		public string GetDdlCommandsLogDir()
		{
			return Path.Combine(basePath, "deployment", "log");
		}

		public bool SupportsAdvancedActions()
		{
			return false;
		}

		public bool CanStartServer()
		{
			// The Start button stays disabled until the runtime control's controller holds a
			// client.
			return runtimeControl.IsAttached;
		}

		public void StartServer()
		{
			// Raised before startup, so the log shows a separator ahead of the new run's lines.
			if (RuntimeLaunching != null)
				RuntimeLaunching();
			runtimeControl.PerformStartup(new StartupInfo(runtimePath, runtimePort, null, basePath), null);
		}

		public bool ShowBrowseBuiltInDatabaseButton()
		{
			return true;
		}

		public bool CanStopServer()
		{
			return false;
		}

		public void StopServer()
		{
			throw new NotSupportedException("The example does not stop the runtime.");
		}
	}
}
