/*
 * Holds a count and command strings, set only by an internal constructor.
 */
namespace Zenranix.RALMETIX
{
	public class DdlCommands
	{
		internal DdlCommands(int count, string[] commands)
		{
			Count = count;
			Commands = commands;
		}

		public int Count { get; private set; }
		public string[] Commands { get; private set; }
	}
}
