using System.Windows;

namespace Startup
{
    /// <summary>
    /// The basic edition's start-up program: StartupDo.exe /oem=&lt;oem&gt; /port=&lt;service port&gt;.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// When set, the About tab does not reload the licence after an activation window.
        /// </summary>
        public static bool licenseFailed;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Inside App, MainWindow is Application.MainWindow and Startup is the Startup event.
            MainWindow = new global::Startup.MainWindow(e.Args);
            MainWindow.Show();
        }
    }
}
