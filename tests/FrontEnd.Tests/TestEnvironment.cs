using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace FrontEnd.Tests
{
    /// <summary>Redirects Mono's registry to a temporary folder before any test touches it.</summary>
    internal static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "frontend-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        /// <summary>
        /// Mono's WCF finds a client's contract by scanning each loaded assembly once, and the first scan
        /// of an assembly with WPF types (which Mono cannot load) throws, failing that client. The tested
        /// assemblies are loaded and scanned here first.
        /// </summary>
        [ModuleInitializer]
        internal static void ScanAssembliesForWcf()
        {
            foreach (AssemblyName name in typeof(TestEnvironment).Assembly.GetReferencedAssemblies())
                Assembly.Load(name);
            MethodInfo find = typeof(ChannelFactory).Assembly.GetType("System.ServiceModel.Configuration.ConfigUtil")?.GetMethod("GetTypeFromConfigString", BindingFlags.Static | BindingFlags.Public);
            for (int i = 0; find != null && i < 100; i++)
            {
                try
                {
                    find.Invoke(null, new object[] { "none", Enum.ToObject(find.GetParameters()[1].ParameterType, 0) });
                    break;
                }
                catch (TargetInvocationException) { }
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
