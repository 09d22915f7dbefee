// Stand-in for the outside framework's progress helper: a small window shows the text while the
// action runs on the calling thread.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenranix.Modeler.UIFramework.Progress
{
	public static class ProgressUtil
	{
		public static void Do(string text, Action action)
		{
			using (var form = new Form { Text = text, FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false,
				ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(300, 50) })
			{
				form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
				form.Show();
				form.Refresh();
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					action();
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
	}
}
