using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using CryptUtil;
using CryptUtil.LogService;

namespace ServiceClient
{
    /// <summary>
    /// The suite's logging entry point: the same client and sender as CryptUtil.Logging. An entry
    /// names the assembly that called WriteLog as its module, so WriteLog is never inlined.
    /// </summary>
    public static class Utils
    {
        public static LogServiceContractClient LogClient
        {
            get { return Logging.LogClient; }
            set { Logging.LogClient = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLog(LogServiceContractClient client, string file, int line, string level, string message)
        {
            Logging.WriteLog(client, file, line, level, message, Assembly.GetCallingAssembly());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLog(string[] logModules, string moduleID, bool isEnabled, LogServiceContractClient client, string file, int line, string level, string message)
        {
            if (isEnabled && logModules != null && logModules.Contains(moduleID, StringComparer.OrdinalIgnoreCase))
                Logging.WriteLog(client, file, line, level, message, Assembly.GetCallingAssembly());
        }
    }
}
