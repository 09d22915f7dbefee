namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Sent to the server as the upper-case name and parsed from it ignoring case, so the names
	/// must match the server's level names.
	/// </summary>
	public enum LogLevel
	{
		Trace,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}
