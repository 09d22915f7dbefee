// Stand-ins for the outside framework's three styling initialisers.
using System.Windows.Forms;

namespace Zenranix.Modeler.Theming.Windows
{
	public static class Styling
	{
		public static void Init()
		{
			Application.EnableVisualStyles();
		}
	}
}

namespace Zenranix.Modeler.UIFramework
{
	public static class Styling
	{
		public static void Init()
		{
			ToolStripManager.VisualStylesEnabled = true;
		}
	}
}

namespace Zenranix.Modeler.UIFramework.Windows
{
	public static class Styling
	{
		public static void Init()
		{
			ToolStripManager.RenderMode = ToolStripManagerRenderMode.System;
		}
	}
}
