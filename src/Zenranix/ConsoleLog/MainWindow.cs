/*
 * Shows a window that connects to an already-running server named by environment variables, starts
 * its runtime and hosts the runtime control with a status line beneath it. The constructor builds
 * the controller and control before the layout, and the layout before the first status reset,
 * because each later step reads fields the earlier ones set. Real work starts in OnShown:
 * configuration is read, the client is pinged and connected, and startup runs in the background
 * while the status line shows progress. Closing asks the controller to stop and never blocks the
 * exit.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Integration;
using Eto.Drawing;
using Eto.Forms;
using Zenranix.RALMETIX;
using Zenranix.Modeler.RALMETIXGui;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Logging;
using Zenranix.Modeler.UIFramework;
using Zenranix.Modeler.UIFramework.Progress;
using Label = Eto.Forms.Label;

namespace Zenranix.ConsoleLog
{
    /// <summary>
    /// Passed to runtimeControl.Init as its context, so the control can query the two answers this
    /// window gives.
    /// </summary>
    internal class MainWindow : Eto.Forms.Form, IRuntimeControlContext
    {
        private IRuntimeController runtimeController;
        private Zenranix.RALMETIX.RALMETIXClient client;
        /// <summary>
        /// False until OnShown reads the configuration; returned unchanged by
        /// ShowBrowseBuiltInDatabaseButton.
        /// </summary>
        private bool showBrowseBuiltInDatabaseButton;

        private Panel runtimeControlPanel;
        private RALMETIXRuntimeControl runtimeControl;
        private Label statusLabel;

        public event Action RuntimeLaunching;

        public MainWindow() : base()
        {
            this.Shown += this.OnShown;
            this.Closing += this.OnClosing;
            InitStyles();
            InitWindow();
            InitRuntimeControl();
            this.Content = CreateContent();
            // Relies on runtimeController.IsConnected being false here, since client is still null
            // until ConnectAndStartRuntime.
            ResetStatusText();
        }

        private static void InitStyles()
        {
            // The hosted runtime control is a Windows Forms control, so its visual styles are
            // enabled separately from Eto.
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        private void InitWindow()
        {
            this.Title = "TorteNo";
            this.Width = 800;
            this.Height = 450;
            this.Icon = Eto.Drawing.Icon.FromResource("Zenranix.ConsoleLog.ConsoleLog.ico");
        }

        private void InitRuntimeControl()
        {
            var logManager = new LogManager();
            // One LogManager is shared by the StartupManager and its FileSystem.
            runtimeController = new RuntimeController(new StartupManager(new Zenranix.Modeler.RALMETIXGui.StartupHandler(), new FileSystem(logManager), logManager), 
                new TcpJsonLogSubscriberFactory());
            runtimeControl = new RALMETIXRuntimeControl();
            runtimeControl.Init(this, runtimeController);
        }

        private StackLayout CreateContent()
        {
            var stackLayout = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            };
            runtimeControlPanel = new Panel();
            // WindowsFormsHost embeds the Windows Forms runtime control in the WPF tree, and ToEto
            // wraps that host so Eto can lay it out.
            var runtimeControlHost = new WindowsFormsHost {Child = runtimeControl};
            runtimeControlPanel.Content = runtimeControlHost.ToEto();
            // True lets the runtime control take all spare height, while the status row below
            // keeps its natural height.
            stackLayout.Items.Add(new StackLayoutItem(runtimeControlPanel, true));
            
            var statusPanel = new Panel
            {
                Padding = 4
            };
            statusLabel = new Label();
            statusPanel.Content = statusLabel;
            stackLayout.Items.Add(new StackLayoutItem(statusPanel, false));
            
            return stackLayout;
        }

        private void OnShown(object sender, EventArgs e)
        {
            var serverUrl = Environment.GetEnvironmentVariable("MXCONSOLE_SERVER_URL");
            var runtimePath = Environment.GetEnvironmentVariable("MXCONSOLE_RUNTIME_PATH");
            // A missing port variable becomes 0, since Convert.ToInt32 returns 0 for null; a
            // non-numeric value throws instead.
            var runtimePort = Convert.ToInt32(Environment.GetEnvironmentVariable("MXCONSOLE_RUNTIME_PORT"));
            var runtimeListenAddresses = Environment.GetEnvironmentVariable("MXCONSOLE_RUNTIME_LISTEN_ADDRESSES");
            var basePath = Environment.GetEnvironmentVariable("MXCONSOLE_BASE_PATH");

            // Only these three values are required; port and listen addresses may be absent.
            if (serverUrl == null || runtimePath == null || basePath == null)
            {
                Dialogs.Info("This application can only be used to run projects from Eclipse.");
                Close();
                return;
            }

            var startupInfo =
                StartupInfoProvider.GetStartupInfo(runtimePath, runtimePort, runtimeListenAddresses, basePath,
                    StartupMode.Console);
            
            // The db_config setting doesn't mean that this de-facto is the model DB config, if any odd config is appended in Eclipse.
            // If the database type is HSQLDB, then the built-in database will be used regardless. 
            showBrowseBuiltInDatabaseButton = startupInfo.Configuration.ContainsKey("DatabaseType") &&
                                              startupInfo.Configuration["DatabaseType"] == "HSQLDB";
            
            ConnectAndStartRuntime(serverUrl, startupInfo);
        }
        
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Exceptions from stopping are swallowed and e.Cancel is never set, so the window
            // closes even if the server cannot be stopped.
            try
            {
                ProgressUtil.Do("Shutting down server...", () => runtimeController.Stop());
            }
            catch
            {
                // Ignore - exit anyway
            }
        }

        private void ConnectAndStartRuntime(string url, StartupInfo startupInfo)
        {
            client = new RALMETIXClient(url, "1");

            // If the ping fails, the error is shown and the window stays open, disconnected,
            // without Connect or Start.
            var isRunning = client.Ping(5000);
            if (!isRunning)
            {
                Dialogs.Error("Unable to connect to " + url);
                return;
            }
            
            runtimeController.Connect(client);

            // StartupFailedException is handled here with its reason, so the background error
            // handler only sees other exceptions.
            StartAction("Performing startup...", () =>
            {
                try
                {
                    runtimeController.Start(startupInfo, LogLevel.Info);
                }
                catch (StartupFailedException e)
                {
                    Dialogs.Error("Unable to start server. Reason: " + e.GetReason() + ".");
                }
            });
        }

        /// <summary>
        /// Sets the progress text, runs the action off the UI thread, and resets the status both on
        /// success and on failure, showing the full exception text when it fails.
        /// </summary>
        private void StartAction(string statusText, Action action)
        {
            SetStatusText(statusText);
            Background.Do(action, ResetStatusText,
                e =>
                {
                    ResetStatusText();
                    Dialogs.Error(e.ToString());
                });
        }
        
        public bool ShowBrowseBuiltInDatabaseButton()
        {
            return showBrowseBuiltInDatabaseButton;
        }
        
        private void SetStatusText(String message)
        {
            runtimeControl.ShowProgressIndicator(message);
            statusLabel.Text = message;
        }

        private void ResetStatusText()
        {
            runtimeControl.HideProgressIndicator();
            // After a reset the label reports the connection state rather than the last action.
            statusLabel.Text = runtimeController.IsConnected ? "Connected to " + client.BaseUrl : "Disconnected";
        }

        /// <summary>
        /// The window never starts a server itself; it only attaches to one named by the
        /// environment.
        /// </summary>
        public bool CanStartServer()
        {
            return false;
        }

        public void StartServer()
        {
        }
    }
}
