using System;

namespace Zenranix.RALMETIX
{
    /// <summary>
    /// Exception that can be raised when calling the runtime.
    /// </summary>
    public class RALMETIXException : System.ApplicationException
    {
		/// <summary>
		/// Used for transport and parse failures; IsServerError stays false and the Server*
		/// properties stay null.
		/// </summary>
		public RALMETIXException (string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Builds a server-side error from a response; the fixed message is generic, so the details
		/// are in the Server* properties.
		/// </summary>
		internal RALMETIXException (RALMETIXResponse response) : base("The server encountered an error.")
		{
			this.IsServerError = true;
			this.RequestActionName = response.RequestActionName;
			this.ServerMessage = response.Message;
			this.ServerCause = response.Cause;
			this.ServerStackTrace = response.StackTrace;
		}
		
		/// <summary>
		/// Gets or sets whether this error was caused by the server.
		/// </summary>
		public bool IsServerError { get; private set; }
	
		/// <summary>
		/// The name of the admin interface request that caused the error.
		/// </summary>
		public string RequestActionName { get; private set; }
		
		/// <summary>
		/// The message returned by the server.
		/// </summary>
		public string ServerMessage { get; private set; }
		
		/// <summary>
		/// The cause returned by the server.
		/// </summary>
		public string ServerCause { get; private set; }
		
		/// <summary>
		/// The stack trace returned by the server.
		/// </summary>
		public string ServerStackTrace { get; private set; }
    }
}
