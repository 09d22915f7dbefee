// Stand-in for the outside framework's ToolStripEx: a plain WinForms ToolStrip.
using System.Windows.Forms;

namespace Zenranix.Modeler.Utility
{
	public class ToolStripEx : ToolStrip
	{
	}
}
