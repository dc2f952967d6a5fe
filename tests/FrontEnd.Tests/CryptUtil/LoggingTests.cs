/*
 * Checks logging through a LogServiceStandIn that listens on a free port. SetLogKey writes the log
 * settings, which point at that port, into a LocalMachine registry key. The tests log through
 * CryptUtil.Logging and ServiceClient.Utils and then inspect service.Entries. Dispose deletes the
 * key, clears Logging.LogClient and stops the service, so no settings or client carry over to the
 * next test.
 */
using System;
using System.Linq;
using CryptUtil;
using CryptUtil.LogService;
using Microsoft.Win32;
using Stubs.LogService;
using Xunit;

namespace FrontEnd.Tests.CryptUtilTests
{
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own service and port.
        /// </summary>
        private readonly LogServiceStandIn service = new LogServiceStandIn();
        private readonly int port = TestEnvironment.FreePort();

        public LoggingTests()
        {
            service.Start(port);
        }

        public void Dispose()
        {
            // The false argument avoids an exception when the key was never created.
            Registry.LocalMachine.DeleteSubKeyTree(ServiceClient.LogRegistryMonitor.LOG_REGISTRY_KEY, false);
            Logging.LogClient = null;
            service.Dispose();
        }

        /// <summary>
        /// LogModules is written only when modules is given, so the other tests leave it unset.
        /// </summary>
        private void SetLogKey(int enabled, int level, string modules = null)
        {
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(ServiceClient.LogRegistryMonitor.LOG_REGISTRY_KEY))
            {
                rk.SetValue("LogClientFolder", TestEnvironment.Root);
                rk.SetValue("LogServer", "127.0.0.1");
                rk.SetValue("LogServerPort", port.ToString());
                rk.SetValue("LogLevel", level);
                rk.SetValue("LogEnabled", enabled);
                if (modules != null)
                    rk.SetValue("LogModules", modules);
            }
        }

        [Fact]
        public void LoggingSendsEntriesUpToTheLevelOnlyWhenEnabled()
        {
            // Logging is disabled at level 1, yet TryInitializeLogging still returns a client.
            SetLogKey(0, 1);
            var client = Logging.TryInitializeLogging();
            Assert.NotNull(client);
            Logging.WriteLog(client, "File.cs", 41, "ERROR", "not sent while disabled");

            // The same client picks up the rewritten key, so the WARNING is sent while the INFO
            // line is held back by level 1.
            SetLogKey(1, 1);
            Logging.WriteLog(client, "File.cs", 42, "WARNING", "disk almost full");
            Logging.WriteLog(client, "File.cs", 43, "INFO", "not sent above level 1");

            // Exactly one entry arrives: the ERROR sent while disabled and the INFO line are both
            // missing.
            Entry entry = Assert.Single(service.Entries);
            Assert.Equal("File.cs", entry.File);
            Assert.Equal(42, entry.Line);
            Assert.Equal("WARNING", entry.Level);
            Assert.Equal("disk almost full", entry.Message);
            // Module carries the test assembly's name, not any argument given to WriteLog.
            Assert.Equal("FrontEnd.Tests", entry.Module);
            Assert.True(entry.Timestamp > 0);
        }

        [Fact]
        public void ModuleFormSendsOnlyForMonitoredModules()
        {
            // Level 3, with a comma-separated list of two monitored modules.
            SetLogKey(1, 3, "ActivationClient, Telemetry");
            var monitor = new ServiceClient.LogRegistryMonitor();
            // Monitoring is stopped right after construction; the values read when the monitor was
            // built stay in place.
            monitor.StopRegistryMonitoring();
            Assert.True(monitor.Installed);
            Assert.NotNull(ServiceClient.Utils.LogClient);

            ServiceClient.Utils.WriteLog(monitor.LogModules, "Telemetry", monitor.IsEnabled, ServiceClient.Utils.LogClient, "C.cs", 7, "ERROR", "sent");
            // Ops is not in LogModules, so this call sends nothing.
            ServiceClient.Utils.WriteLog(monitor.LogModules, "Ops", monitor.IsEnabled, ServiceClient.Utils.LogClient, "C.cs", 8, "ERROR", "not monitored");

            Assert.Equal(new[] { "sent by FrontEnd.Tests" }, service.Entries.Select(e => e.Message + " by " + e.Module).ToArray());
        }
    }
}
