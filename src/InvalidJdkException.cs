using System;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Thrown by RALMETIXRunner when the server process exits with the invalid-JDK exit code.
	/// </summary>
	public class InvalidJdkException : Exception
	{
		public InvalidJdkException()
		{
		}
	}
}
