// Stand-in for the outside framework's assembly resolver: resolves assemblies from the program's
// folder.
using System;
using System.IO;
using System.Reflection;

namespace Zenranix.Modeler.Utility
{
	public static class AssemblyResolver
	{
		public static void RegisterAssemblyResolveHandler()
		{
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
			{
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, new AssemblyName(args.Name).Name + ".dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}
	}
}
