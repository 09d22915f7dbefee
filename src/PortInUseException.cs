using System;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Thrown by RALMETIXRunner when the server process exits because its admin port is taken.
	/// </summary>
	public class PortInUseException : Exception
	{
		public PortInUseException(int port)
			: base("Port " + port + " is already in use.")
		{
			Port = port;
		}

		public int Port { get; private set; }
	}
}
