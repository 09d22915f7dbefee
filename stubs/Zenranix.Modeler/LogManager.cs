// Stand-in for the outside framework's log manager: writes to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Zenranix.Modeler.Utility.Logging
{
	public class LogManager
	{
		public void Log(string node, string message)
		{
			Trace.WriteLine(message, node);
		}
	}
}
