/*
 * Sends log entries to a SOAP log service whose address, level and on/off switch are read from a
 * registry key under HKEY_LOCAL_MACHINE. TryInitializeLogging builds the client and stores it,
 * with the configured level, in static state. WriteLog re-checks the enabled flag on each call and
 * forwards only entries whose level rank is at or below that level.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

using CryptUtil.LogService;

namespace CryptUtil
{
    public class Logging
    {
        public static LogServiceContractClient LogClient = null;
        /// <summary>
        /// Stays -1 until TryInitializeLogging reads LogLevel, so before then only level strings
        /// that map to -1 pass the filter.
        /// </summary>
        private static int logLevel = -1;

        /// <summary>
        /// Module defaults to the calling assembly's name. ApplicationName drops everything from
        /// the last dot of the process name, so "tool.host" becomes "tool". Timestamp is UTC file
        /// time.
        /// </summary>
        public static void WriteLog(LogServiceContractClient LogClient, string file, int line, string level, string message, Assembly module = null)
        {
            if (LogClient != null)
            {
                // The registry is read on every call, so changing LogEnabled takes effect without
                // reinitializing.
                if (IsLoggingEnabled())
                {
                    if (getLogLevel(level) <= logLevel)
                    {
                        LogClient.LogEntry(new LogService.Entry()
                        {
                            ApplicationName = Process.GetCurrentProcess().ProcessName.Contains(".") ? Process.GetCurrentProcess().ProcessName.Substring(0, Process.GetCurrentProcess().ProcessName.LastIndexOf(".")) : Process.GetCurrentProcess().ProcessName,
                            Module = (module ?? Assembly.GetCallingAssembly()).GetName().Name,
                            File = file,
                            Line = line,
                            Level = level,
                            Message = message,
                            Timestamp = DateTime.UtcNow.ToFileTimeUtc()
                        }
                        );
                    }
                }
            }
        }

        public static LogServiceContractClient TryInitializeLogging()
        {
            const string regLogKey = @"SOFTWARE\Prilaria\novaPDF Log Service";

            RegistryKey rk = Registry.LocalMachine.OpenSubKey(regLogKey);
            if (rk != null)
            {
                if (rk.GetValue("LogClientFolder") != null)
                {
                    string registryLogServerPort = null;

                    try
                    {
                        // A missing LogServerPort makes ToString throw on null; the catch leaves
                        // the port null so LogServicePort is used instead.
                        registryLogServerPort = rk.GetValue("LogServerPort").ToString();
                    }
                    catch { }

                    try
                    {
                        string logServiceName = "http://" + rk.GetValue("LogServer") + ":" + (registryLogServerPort != null ? registryLogServerPort : rk.GetValue("LogServicePort").ToString()) + "/NovaLogService/Soap";
                        LogClient = new LogServiceContractClient("BasicHttpBinding_LogServiceContract", logServiceName);
                        logLevel = Convert.ToInt32(rk.GetValue("LogLevel"));
                    }
                    catch { }
                }
                rk.Close();
            }
            else
            {
                LogClient = null;
            }

            return LogClient;
        }

        /// <summary>
        /// Lower rank means more severe: a configured LogLevel of 2 admits ERROR, WARNING and TRACE
        /// but not INFO.
        /// </summary>
        private static int getLogLevel(string level)
        {
            if (level == "ERROR")
                return 0;
            else if (level == "WARNING")
                return 1;
            else if (level == "TRACE")
                return 2;
            else if (level == "INFO")
                return 3;

            // Unrecognized strings, including lowercase names, rank -1 and pass any configured
            // level of -1 or above.
            return -1;
        }

        public static bool IsLoggingEnabled()
        {
            const string regLogKey = @"SOFTWARE\Prilaria\novaPDF Log Service";

            RegistryKey rk = Registry.LocalMachine.OpenSubKey(regLogKey);
            if (rk != null)
            {
                try
                {
                    // A missing value converts to 0 and disables logging; a non-numeric value
                    // throws and is caught below.
                    int enabled = Convert.ToInt32(rk.GetValue("LogEnabled"));
                    if (enabled == 1)
                        return true;
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    rk.Close();
                }
            }
            else
            {
                return false;
            }
        }
    }
}
