/*
 * Lets subclasses publish log lines to LogLineReceived subscribers through one protected helper.
 */
using System;

namespace Zenranix.RALMETIX
{
	public abstract class LogSource
	{
		public event Action<LogLine> LogLineReceived;

		protected void RaiseLogLineReceived(LogLine logLine)
		{
			if (LogLineReceived != null)
				LogLineReceived(logLine);
		}
	}
}
