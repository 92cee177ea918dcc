using System;

namespace Obridor.Shared.Core
{
    public class MapProxy
    {
        /// <summary>
        /// A MapProxy configuration parameter is created by executing the
        /// python script mapproxy-config.py.
        /// </summary>
        /// <param name="pythonExecutablePath">c:/python27/python.exe</param>
        /// <param name="configurationScriptPath">d:/path/mapproxy-config.py</param>
        /// <returns></returns>
        public static ProcessResult GenerateMapProxyConfiguration(string pythonExecutablePath, string configurationScriptPath)
        {
            try
            {
                var process = new ConsoleProcess(pythonExecutablePath, configurationScriptPath, null, true);
                return process.Execute(0);
            }
            catch(Exception e)
            {
                // Any exception becomes a ProcessResult built from -1 and the exception message,
                // so callers receive a result instead of an exception.
                return new ProcessResult(-1, "", e.Message);
            }
        }
    }
}
