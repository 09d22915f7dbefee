// Stand-in for the outside framework's dialogs: message boxes shown through the handler that
// DialogHandlersUtil.RegisterDialogHandlers() sets.
using System;
using System.Windows.Forms;

namespace Zenranix.Modeler.UIFramework
{
	public static class Dialogs
	{
		/// <summary>
		/// Shows a text to the user; null until a handler is registered.
		/// </summary>
		public static Action<IWin32Window, string, MessageBoxIcon> Handler { get; set; }

		public static void Info(string text)
		{
			Handler(null, text, MessageBoxIcon.Information);
		}

		public static void Error(string text)
		{
			Error(null, text);
		}

		public static void Error(IWin32Window owner, string text)
		{
			Handler(owner, text, MessageBoxIcon.Error);
		}
	}
}

namespace Zenranix.Modeler.UIFramework.Windows
{
	public static class DialogHandlersUtil
	{
		public static void RegisterDialogHandlers()
		{
			Dialogs.Handler = (owner, text, icon) =>
				MessageBox.Show(owner, text, icon == MessageBoxIcon.Error ? "Error" : "Information", MessageBoxButtons.OK, icon);
		}
	}
}
