/*
 * Reads a registry key under HKEY_LOCAL_MACHINE to decide whether logging is installed, whether it
 * is on and which modules it covers, and publishes the result as properties. The constructor reads
 * once at once and starts a five-second polling timer only if the key was present then. Each read
 * may also create the shared log client through Logging when logging is on and none exists yet.
 * Any failure during a read reports not installed and not enabled.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using CryptUtil;
using Microsoft.Win32;

namespace ServiceClient
{
    /// <summary>
    /// Watches the log service's registry key (the one CryptUtil.Logging reads): whether the
    /// service is installed, whether logging is on and which modules are logged.
    /// </summary>
    public class LogRegistryMonitor
    {
        public const string LOG_REGISTRY_KEY = @"SOFTWARE\Prilaria\novaPDF Log Service";
        /// <summary>
        /// Milliseconds, used both as the first delay and as the period.
        /// </summary>
        private const int POLL_INTERVAL = 5000;

        private Timer monitorTimer;

        public bool Installed { get; private set; }
        public bool IsEnabled { get; private set; }
        public string[] LogModules { get; private set; }
        /// <summary>
        /// The entry assembly's name, or the process name when there is no entry assembly.
        /// Utils.WriteLog compares it against LogModules without regard to case.
        /// </summary>
        public string ModuleID { get; private set; }

        public LogRegistryMonitor()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            ModuleID = entry != null ? entry.GetName().Name : Process.GetCurrentProcess().ProcessName;
            LogModules = new string[0];
            // The first read is synchronous, so the properties are valid as soon as the
            // constructor returns. Later reads run on a thread-pool thread.
            ReadRegistry(null);
            if (Installed)
                monitorTimer = new Timer(ReadRegistry, null, POLL_INTERVAL, POLL_INTERVAL);
        }

        public void StopRegistryMonitoring()
        {
            if (monitorTimer != null)
            {
                monitorTimer.Dispose();
                monitorTimer = null;
            }
        }

        private void ReadRegistry(object state)
        {
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(LOG_REGISTRY_KEY))
                {
                    // The key alone is not enough; the LogClientFolder value must exist as well.
                    Installed = rk != null && rk.GetValue("LogClientFolder") != null;
                    if (!Installed)
                    {
                        IsEnabled = false;
                        return;
                    }
                    object modules = rk.GetValue("LogModules");
                    // Splits on commas or semicolons, so "A, B;;C" becomes A, B and C after
                    // trimming.
                    LogModules = modules == null ? new string[0] : modules.ToString().Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < LogModules.Length; i++)
                        LogModules[i] = LogModules[i].Trim();
                }
                // Read once this key is closed: Logging opens and closes the same key itself.
                IsEnabled = Logging.IsLoggingEnabled();
                // The client is created once and then reused by every later read.
                if (IsEnabled && Utils.LogClient == null)
                    Utils.LogClient = Logging.TryInitializeLogging();
            }
            catch
            {
                // LogModules keeps whatever the last successful read set.
                Installed = false;
                IsEnabled = false;
            }
        }
    }
}
