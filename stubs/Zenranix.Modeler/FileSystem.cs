// Stand-in for the outside framework's file system: reads only under the allowed paths.
using System;
using System.Collections.Generic;
using System.IO;
using Zenranix.Modeler.Utility.Logging;

namespace Zenranix.Modeler.Utility
{
	public interface WhitelistAware
	{
		void AddAllowedPath(string path);
		void RemoveAllowedPath(string path);
	}

	public class FileSystem : WhitelistAware
	{
		readonly LogManager logManager;
		readonly List<string> allowedPaths = new List<string>();

		public FileSystem(LogManager logManager)
		{
			this.logManager = logManager;
		}

		public bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public string ReadAllText(string path)
		{
			string fullPath = Path.GetFullPath(path);
			if (!allowedPaths.Exists(allowed => fullPath.StartsWith(allowed, StringComparison.Ordinal)))
			{
				logManager.Log("FileSystem", "Refused to read " + fullPath);
				throw new UnauthorizedAccessException("Reading " + fullPath + " is not allowed.");
			}
			return File.ReadAllText(fullPath);
		}

		public void AddAllowedPath(string path)
		{
			allowedPaths.Add(Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
		}

		public void RemoveAllowedPath(string path)
		{
			allowedPaths.Remove(Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
		}
	}
}
