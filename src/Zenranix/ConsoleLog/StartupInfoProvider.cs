using System.IO;
using Zenranix.RALMETIX;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Logging;
using Newtonsoft.Json;

namespace Zenranix.ConsoleLog
{
    public static class StartupInfoProvider
    {
        public static StartupInfo GetStartupInfo(string runtimePath, int runtimePort, string runtimeListenAddresses, string basePath, StartupMode mode)
        {
            var startupInfo = new StartupInfo(runtimePath, runtimePort, runtimeListenAddresses, basePath);
            startupInfo.StartupMode = mode;
            // Values from config.json overwrite the matching constructor values, because
            // PopulateObject sets every property present in the JSON.
            ReadConfig(basePath, startupInfo);
            return startupInfo;
        }

        private static void ReadConfig(string basePath, StartupInfo startupInfo)
        {
            var fileSystem = new FileSystem(new LogManager());
            var path = Path.Combine(basePath, Path.Combine("model", "config.json"));
            // A missing config file is not an error; the startup info keeps only the environment
            // values.
            if (!fileSystem.FileExists(path))
            {
                return;
            }
            
            // Mistake on our side, we allowed this to read the model-configuration anywhere.
            // Since Studio Pro offloaded this to the infra mode, we need to add the base path as an allowed path which we otherwise shouldn't do.
            ((WhitelistAware)fileSystem).AddAllowedPath(basePath);
            // The base path is allowed only around this read and removed straight after; if
            // ReadAllText throws, the removal is skipped and the path stays allowed.
            var configJson = fileSystem.ReadAllText(path);
            ((WhitelistAware)fileSystem).RemoveAllowedPath(basePath);

            JsonConvert.PopulateObject(configJson, startupInfo);
        }
    }
}
