using System;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// One log event of the runtime; Cause holds the stack trace, if any.
	/// </summary>
	public class LogLine
	{
		public DateTime TimeStamp { get; set; }
		public string Node { get; set; }
		public LogLevel Level { get; set; }
		public string Message { get; set; }
		public string Cause { get; set; }

		public void CopyDetailsToClipboard()
		{
			ClipboardUtil.SetText(string.IsNullOrEmpty(Cause) ? Message : Message + Environment.NewLine + Cause);
		}
	}
}
