using System.Windows.Forms;
using Zenranix.RALMETIX;

namespace Zenranix.Modeler.RALMETIXGui
{
	/// <summary>
	/// The user-facing side of startup. Create it on the UI thread: its dialogs open there even
	/// when startup runs in the background.
	/// </summary>
	public class StartupHandler
	{
		readonly Control uiThread = new Control();

		public StartupHandler()
		{
			// Creating the handle binds Invoke to the thread that creates this handler.
			uiThread.CreateControl();
		}

		public virtual bool AskToSynchronizeDatabase(DdlCommands ddlCommands, RALMETIXClient.SynchronizationReason reason, int numberOfCommands)
		{
			bool synchronize = false;
			uiThread.Invoke(new MethodInvoker(() =>
			{
				using (var dialog = new SyncDbDialog(ddlCommands, reason, numberOfCommands))
				{
					synchronize = dialog.ShowDialog() == DialogResult.Yes;
				}
			}));
			return synchronize;
		}
	}
}
