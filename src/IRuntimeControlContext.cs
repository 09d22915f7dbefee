using System;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// What the host of a RALMETIXRuntimeControl answers; RuntimeLaunching is raised before each
	/// start of the runtime.
	/// </summary>
	public interface IRuntimeControlContext
	{
		event Action RuntimeLaunching;
		bool ShowBrowseBuiltInDatabaseButton();
		bool CanStartServer();
		void StartServer();
	}
}
