using System;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Connects to a running runtime, starts it with its log streamed to LogLineReceived, and
	/// shuts it down.
	/// </summary>
	public interface IRuntimeController
	{
		event Action<LogLine> LogLineReceived;
		bool IsConnected { get; }
		RALMETIXClient Client { get; }
		void Connect(RALMETIXClient client);
		void Start(StartupInfo startupInfo, LogLevel logLevel);
		void Stop();
	}
}
