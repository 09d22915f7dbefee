using System.Windows.Forms;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Extends the standard textbox with Ctrl-A and Ctrl-Z support
	/// </summary>
	public class RALMETIXTextBox : TextBox
	{
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Handled here and returns true so the key never reaches the base handler or the form.
			if (keyData == (Keys.A | Keys.Control)) {
				SelectAll();
				return true;
			}
			if (keyData == (Keys.Z | Keys.Control)) {
				// Ctrl-Z is swallowed even when there is nothing to undo.
				if (this.CanUndo)
					Undo();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
