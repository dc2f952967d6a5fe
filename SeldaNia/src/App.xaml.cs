/*
 * Reads the command line at startup, then Begin steps from the company key to the user and opens
 * either the settings window or the main window, ending early in the registration or new-user
 * window when a step is missing. ShowNotification keeps a single toast notifier, tied to the
 * window it was last created for.
 */
using PlanetFaxAPI;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using ToastNotifications;
using ToastNotifications.Lifetime;
using ToastNotifications.Messages;
using ToastNotifications.Position;

namespace SeldaNia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string PdfPath = string.Empty;
        public static bool settingsSession = false;
        private static Notifier _notifier;
        private static Window _notifierWindow;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // "/settings" anywhere among the arguments switches Begin to the settings window.
            if (e.Args.Contains("/settings"))
            {
                settingsSession = true;
            }
            // The first argument, whatever it is, becomes PdfPath; with no arguments the path
            // stays empty.
            if (e.Args != null && e.Args.Count() >= 1)
            {
                PdfPath = e.Args[0];
            }
            Begin();
        }
        /// <summary>
        /// The order matters: the company is loaded before the user is resolved, and the user
        /// before either window reads Session.User().
        /// </summary>
        public static void Begin()
        {
            // Without the company's key, the key is registered first; Registration starts again here.
            if (!File.Exists(Session.COMPANYFILEPATH))
            {
                new Registration().Show();
                return;
            }
            Session.LoadCompany();
            if (!File.Exists(Session.USERFILEPATH))
            {
                // With no saved user file, the user is looked up by user name and saved; any
                // exception in the lookup or the save opens NewUser and stops here.
                try
                {
                    Session.UserID = Session.UserByUserName().id;
                    Session.SaveUser();
                }
                catch
                {
                    NewUser newUserWindow = new NewUser();
                    newUserWindow.Show();
                    return;
                }
            }
            else
            {
                Session.LoadUser();
            }
            if (settingsSession)
            {
                SettingsWindow settingsWindow = new SettingsWindow();
                settingsWindow.Show();
            }
            else
            {
                MainWindow mainWindow = new MainWindow();
                // The main window's title gets " = " and the user name appended.
                mainWindow.Title = mainWindow.Title + " = " + Session.User().Username;
                mainWindow.Show();
            }
        }
        public static void ShowNotification(string message, bool error = false, Window window = null)
        {
            Window parentWindow;
            // With no window given, toasts attach to the application's main window.
            if (window == null)
            {
                parentWindow = Application.Current.MainWindow;
            }
            else
            {
                parentWindow = window;
            }
            // A new notifier is built only on the first call or when the target window changes;
            // the previous one is disposed first so it is released.
            if (_notifier == null || _notifierWindow != parentWindow)
            {
                if (_notifier != null)
                {
                    _notifier.Dispose();
                }
                _notifierWindow = parentWindow;
                // Toasts sit 10 px from the window's top-right corner, each lasts 3 seconds, at
                // most 5 show at once, and they run on the application's dispatcher.
                _notifier = new Notifier(cfg =>
                {
                    cfg.PositionProvider = new WindowPositionProvider(
                        parentWindow: parentWindow,
                        corner: Corner.TopRight,
                        offsetX: 10,
                        offsetY: 10);

                    cfg.LifetimeSupervisor = new TimeAndCountBasedLifetimeSupervisor(
                        notificationLifetime: TimeSpan.FromSeconds(3),
                        maximumNotificationCount: MaximumNotificationCount.FromCount(5));

                    cfg.Dispatcher = Application.Current.Dispatcher;
                });
            }
            if(error)
            {
                _notifier.ShowError(message);
            }
            else
            {
                _notifier.ShowSuccess(message);
            }
        }
    }
    
}
