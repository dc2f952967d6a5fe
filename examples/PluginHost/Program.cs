// Example host of the profile service's plug-ins (NovaPlugin): it does the service's part only,
// loading NovaPlugin.dll, choosing a plug-in by GetName() and calling Run with the argument string.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using WAFServicePlugin;

namespace PluginHost
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("PluginHost LayoutComposition \"<layoutId>;<objectId>;<oem>\"");
                Console.WriteLine("PluginHost ScaleLayout \"<watermarkId>;<oem>\"");
                return 2;
            }

            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NovaPlugin.dll"));
            IPlugin plugin = assembly.GetTypes()
                .Where(t => typeof(IPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (IPlugin)Activator.CreateInstance(t))
                .FirstOrDefault(p => p.GetName() == args[0]);
            if (plugin == null)
            {
                Console.WriteLine("No plug-in named " + args[0]);
                return 1;
            }

            Console.WriteLine(plugin.GetName() + ": " + plugin.Run(args[1]));
            return 0;
        }
    }
}
