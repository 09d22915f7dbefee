/*
 * Toolbar control that connects to an admin server and triggers runtime startup. Init must run
 * first, because it supplies the console and the runtime control that later calls use. Connect
 * asks for a URL and password, and ConnectTo runs ConnectToSync through the console's StartAction.
 * A successful ping stores the client, attaches the runtime control and enables "Perform startup".
 * ConnectInitStart does the same connect synchronously, then builds a StartupInfo from its
 * arguments and the model config file.
 */
using System;
using System.Windows.Forms;
using Zenranix.Modeler.UIFramework;

namespace Zenranix.RALMETIX
{
	public partial class RALMETIXServerControl : UserControl
	{
		IAdminConsole console;
		RALMETIXRuntimeControl runtimeControl;
		RALMETIXClient client;
			
		public RALMETIXServerControl()
		{
			InitializeComponent();
		}

		public RALMETIXClient Client {
			get { return client; }
		}

		public void Init(IAdminConsole console, RALMETIXRuntimeControl runtimeControl)
		{
			this.console = console;
			this.runtimeControl = runtimeControl;
			DisEnableControls();
		}

		public void Connect(Action onConnected = null)
		{
			using (ConnectForm c = new ConnectForm()) {
				if (c.ShowDialog() == DialogResult.OK) {
					ConnectTo(c.AdminServerUrl, c.Password, onConnected);
				}
			}
		}

		public void ConnectTo(string baseUri, string password, Action onConnected = null)
		{
			// Cleared first so the completion callback can tell success from failure. Only
			// ConnectToSync sets it again, and only after a successful ping.
			client = null;
			console.StartAction("Connecting to " + baseUri + "...", () => ConnectToSync(baseUri, password), () => {
				if (client != null && onConnected != null)
					onConnected();
			});
		}

		void ConnectToSync(string baseUri, string password)
		{
			RALMETIXClient c = new RALMETIXClient(baseUri, password);
			// On a failed ping the client stays null, so onConnected is not called.
			if (!c.Ping(5000)) {
				Dialogs.Error(ParentForm, "Unable to connect to " + baseUri);
			} else {
				client = c;
				runtimeControl.AttachTo(client);
				// Runs through Invoke so that the button is changed on the control's own thread.
				DoOnGuiThread(DisEnableControls);
			}
		}

		void DoOnGuiThread(Action action)
		{
			Invoke(new MethodInvoker(action));
		}

		void DisEnableControls()
		{
			btnPerformStartup.Enabled = runtimeControl.IsAttached;
		}

		void btnConnect_Click(object sender, EventArgs e)
		{
			Connect();
		}

		void btnPerformStartup_Click(object sender, EventArgs e)
		{
			console.StartServer();
		}

		void btnUberstartup_Click(object sender, EventArgs e)
		{
			// Starts the server only after a connection succeeds, by passing StartServer as the
			// onConnected callback.
			Connect(console.StartServer);
		}

		internal void ConnectInitStart(string url, string runtimePath, int runtimePort, string runtimeListenAddresses, string basePath, StartupMode mode)
		{
			ConnectToSync(url, "1"); //m2eeclient doesn't need this
			PerformStartup(runtimePath, runtimePort, runtimeListenAddresses, basePath, mode);
		}

		void PerformStartup(string runtimePath, int runtimePort, string runtimeListenAddresses, string basePath, StartupMode mode)
		{
			var si = new StartupInfo(runtimePath, runtimePort, runtimeListenAddresses, basePath) {
				StartupMode = mode
			};

			ReadConfig(basePath, si);
			// True only when the config sets DatabaseType to exactly "HSQLDB"; a missing key or
			// any other value gives false.
			si.ShowBrowseBuiltInDatabaseButton = si.Configuration.ContainsKey("DatabaseType") && si.Configuration["DatabaseType"] == "HSQLDB";

			runtimeControl.PerformStartup(si, null);
		}

		static void ReadConfig(string basePath, StartupInfo startupInfo)
		{
			// For basePath "app" this reads app/model/config.json. A missing file leaves the
			// StartupInfo as built from the arguments; otherwise PopulateObject overwrites the
			// properties that the JSON names.
			string configFile = System.IO.Path.Combine(basePath, System.IO.Path.Combine("model", "config.json"));
			if (!System.IO.File.Exists(configFile))
				return;
			var source = System.IO.File.ReadAllText(configFile);
			Newtonsoft.Json.JsonConvert.PopulateObject(source, startupInfo);
		}
	}
}
