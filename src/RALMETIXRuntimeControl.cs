using System;
using System.Windows.Forms;
using Zenranix.Modeler.UIFramework;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Shows the log of the runtime that its controller is connected to, with a tool strip to start
	/// the runtime and browse its built-in database. The buttons follow the context and the
	/// connection each time the control is attached or the progress indicator changes.
	/// </summary>
	public partial class RALMETIXRuntimeControl : UserControl
	{
		IRuntimeControlContext context;
		IRuntimeController controller;

		public RALMETIXRuntimeControl()
		{
			InitializeComponent();
		}

		public void Init(IRuntimeControlContext context, IRuntimeController controller)
		{
			this.context = context;
			this.controller = controller;
			loggingControl.Init();
			controller.LogLineReceived += loggingControl.AppendLogLine;
			context.RuntimeLaunching += () => DoOnGuiThread(loggingControl.AddSeparator);
			UpdateButtons();
		}

		public bool IsAttached
		{
			get { return controller.IsConnected; }
		}

		public void AttachTo(RALMETIXClient client)
		{
			controller.Connect(client);
			DoOnGuiThread(UpdateButtons);
		}

		/// <summary>
		/// Starts in the background; onDone, which may be null, runs only after a successful start.
		/// </summary>
		public void PerformStartup(StartupInfo startupInfo, Action onDone)
		{
			ShowProgressIndicator("Performing startup...");
			Background.Do(() => controller.Start(startupInfo, startupInfo.AutoSubscribeLogLevel),
				() =>
				{
					HideProgressIndicator();
					if (onDone != null)
						onDone();
				},
				e =>
				{
					HideProgressIndicator();
					var startupFailed = e as StartupFailedException;
					DoOnGuiThread(() => Dialogs.Error(ParentForm, startupFailed != null ? startupFailed.Message : e.ToString()));
				});
		}

		public void ShowProgressIndicator(string text)
		{
			DoOnGuiThread(() =>
			{
				lblProgress.Text = text;
				lblProgress.Visible = true;
				UpdateButtons();
			});
		}

		public void HideProgressIndicator()
		{
			DoOnGuiThread(() =>
			{
				lblProgress.Visible = false;
				UpdateButtons();
			});
		}

		void UpdateButtons()
		{
			btnStart.Enabled = context.CanStartServer();
			btnBrowseBuiltInDatabase.Visible = controller.IsConnected && context.ShowBrowseBuiltInDatabaseButton();
		}

		void DoOnGuiThread(Action action)
		{
			if (InvokeRequired)
				Invoke(new MethodInvoker(action));
			else
				action();
		}

		void btnStart_Click(object sender, EventArgs e)
		{
			context.StartServer();
		}

		void btnBrowseBuiltInDatabase_Click(object sender, EventArgs e)
		{
			try
			{
				controller.Client.StartHsqldbGui();
			}
			catch (RALMETIXException ex)
			{
				Dialogs.Error(ParentForm, "Unable to browse the built-in database: " + (ex.IsServerError ? ex.ServerMessage : ex.Message));
			}
		}
	}
}
