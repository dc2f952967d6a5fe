// Stand-in for the profile service's plug-in contract: the service (the host) hands this
// interface to the plug-ins it loads (NovaPlugin) and picks one by GetName().
namespace WAFServicePlugin
{
    public interface IPlugin
    {
        bool Run(params object[] list);

        string GetName();
    }
}
