namespace Zenranix.RALMETIX
{
    public class RALMETIXConfig
    {
		/// <summary>
		/// Defaults are empty paths, password "1" and admin port 8090. JvmExePath, BaseDir and
		/// RuntimeDir must be set before RALMETIXRunner.Start can launch anything.
		/// </summary>
		public RALMETIXConfig()
		{
			JvmExePath = "";
			JvmArguments = "";
			RuntimeDir = "";
			BaseDir = "";
			RALMETIXLogDir = "";
			ServerPassword = "1";
			ServerPort = 8090; 
		}
		
        public string JvmExePath {get; set;}
        public string JvmArguments {get; set;}
        public string RuntimeDir {get; set;}
        public string BaseDir {get; set;}
        public string RALMETIXLogDir {get; set;}
		public bool RuntimePortPublic {get; set;}
		public string ServerPassword {get; set;}
		public int ServerPort {get; set;}
		public bool ServerPortPublic {get; set;}		
    }
}
