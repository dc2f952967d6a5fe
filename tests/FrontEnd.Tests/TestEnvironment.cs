using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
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
            SkipWpfAssembliesInWcfLookup();
        }

        /// <summary>
        /// Mono's WCF finds an endpoint's contract by reading the types of every loaded assembly, and
        /// fails on one built on WPF (PresentationFramework does not load here). Such assemblies are
        /// marked as already read in Mono's lookup, so WCF clients still work after a test loaded one.
        /// </summary>
        private static void SkipWpfAssembliesInWcfLookup()
        {
            Type lookup = Type.GetType("System.ServiceModel.Configuration.ConfigUtil, System.ServiceModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            List<Assembly> read = lookup?.GetField("cached_assemblies", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null) as List<Assembly>;
            if (read == null)
                return;
            AssemblyLoadEventHandler mark = (sender, e) =>
            {
                if (e.LoadedAssembly.GetReferencedAssemblies().Any(n => n.Name == "PresentationFramework" || n.Name == "PresentationCore"))
                    read.Add(e.LoadedAssembly);
            };
            AppDomain.CurrentDomain.AssemblyLoad += mark;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                mark(null, new AssemblyLoadEventArgs(assembly));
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
