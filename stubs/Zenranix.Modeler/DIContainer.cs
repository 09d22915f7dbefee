// Stand-in for the outside framework's service container: maps each interface of the program's
// assemblies to the one concrete class that implements it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Zenranix.Modeler.Utility.DIContainer
{
	public class DefaultAssemblySource
	{
		public IEnumerable<Assembly> GetAssemblies()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)
					&& Path.GetDirectoryName(a.Location).TrimEnd(Path.DirectorySeparatorChar) == folder.TrimEnd(Path.DirectorySeparatorChar));
		}
	}

	public class AssemblyTypesProvider
	{
		readonly DefaultAssemblySource source;

		public AssemblyTypesProvider(DefaultAssemblySource source)
		{
			this.source = source;
		}

		public IEnumerable<Type> GetTypes()
		{
			return source.GetAssemblies().SelectMany(a => a.GetExportedTypes());
		}
	}

	public class Container
	{
		readonly Dictionary<Type, Type> implementations;

		internal Container(Dictionary<Type, Type> implementations)
		{
			this.implementations = implementations;
		}
	}

	public class ContainerFactory
	{
		readonly AssemblyTypesProvider typesProvider;

		public ContainerFactory(AssemblyTypesProvider typesProvider)
		{
			this.typesProvider = typesProvider;
		}

		public Container CreateContainer()
		{
			var concrete = typesProvider.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
			var implementations = new Dictionary<Type, Type>();
			foreach (var group in concrete.SelectMany(t => t.GetInterfaces(), (t, i) => new { t, i }).GroupBy(p => p.i))
			{
				if (group.Count() == 1)
					implementations[group.Key] = group.Single().t;
			}
			return new Container(implementations);
		}
	}

	public static class ServiceLocator
	{
		static Container current;

		public static void Initialize(Container container)
		{
			current = container;
		}
	}
}
