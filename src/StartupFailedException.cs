using System;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Thrown by StartupManager when the runtime does not start; the reason is meant for the user.
	/// </summary>
	public class StartupFailedException : Exception
	{
		readonly string reason;

		public StartupFailedException(string reason)
			: base("Unable to start server. Reason: " + reason + ".")
		{
			this.reason = reason;
		}

		public string GetReason()
		{
			return reason;
		}
	}
}
