using System;
using System.Linq;
using CryptUtil;
using CryptUtil.LogService;

namespace ServiceClient
{
    /// <summary>
    /// The suite's logging entry point: the same client and sender as CryptUtil.Logging.
    /// </summary>
    public static class Utils
    {
        public static LogServiceContractClient LogClient
        {
            get { return Logging.LogClient; }
            set { Logging.LogClient = value; }
        }

        public static void WriteLog(LogServiceContractClient client, string file, int line, string level, string message)
        {
            Logging.WriteLog(client, file, line, level, message);
        }

        public static void WriteLog(string[] logModules, string moduleID, bool isEnabled, LogServiceContractClient client, string file, int line, string level, string message)
        {
            if (isEnabled && logModules != null && logModules.Contains(moduleID, StringComparer.OrdinalIgnoreCase))
                Logging.WriteLog(client, file, line, level, message);
        }
    }
}
