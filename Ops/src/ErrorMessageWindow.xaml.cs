/*
 * Shows an error dialog that closes itself after a ten-second countdown unless the user presses OK
 * first. The constructor creates a fresh UtilOps.LogMonitor, loads the shared resources and then
 * starts waitErrorThread, which updates SecondsLeft once a second and finally sets DialogResult
 * through the Dispatcher. Window_Closing aborts that thread, so closing by OK or by the window
 * frame stops the countdown. The text passed in may be a numeric ErrorType code, which
 * GetErrorMessage turns into a localised resource string, or free text that is shown as it is.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.Reflection;
using System.Windows.Media.Animation;
using ServiceClient;
using System.IO;
using System.Diagnostics;

namespace Ops
{
    /// <summary>
    /// Interaction logic for ErrorMessageWindow.xaml
    /// </summary>
    public partial class ErrorMessageWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Started in the constructor and aborted in Window_Closing.
        /// </summary>
        public Thread waitErrorThread;

        private string errorMessage;

        private string timeMessage;
        private int secondsLeft;

        private ResourceDictionary _resources;
        /// <summary>
        /// Sets both the number of one-second sleeps and the first value shown in SecondsLeft.
        /// </summary>
        private int waitForSeconds = 10;

        public string ErrorMessage
        {
            // The raw text is stored as given and mapped on every read, so bindings always show
            // the translated message.
            get { return GetErrorMessage(errorMessage); }
            set
            {
                errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public string TimeMessage
        {
            // Prefixes the localised "TimeMessage" resource and a space to the stored text; this
            // needs _resources loaded first.
            get { return _resources["TimeMessage"].ToString() + " " + timeMessage; }
            set
            {
                timeMessage = value;
                OnPropertyChanged("TimeMessage");
            }
        }

        public int SecondsLeft
        {
            get { return secondsLeft; }
            set
            {
                secondsLeft = value;
                OnPropertyChanged("SecondsLeft");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ErrorMessageWindow(string error)
        {
            InitializeComponent();

            // Always replaces any existing shared monitor, unlike GetHash in Cryptography, which
            // creates one only when none exists.
            UtilOps.LogMonitor = new LogRegistryMonitor();

            if (!UtilOps.LogMonitor.Installed)
            {
                System.Threading.Thread logCheckTread = new System.Threading.Thread(UtilOps.CheckLog);
                logCheckTread.SetApartmentState(System.Threading.ApartmentState.STA);
                logCheckTread.IsBackground = true;
                logCheckTread.Start();
            }

            // Must be loaded before DataContext is set below, because the ErrorMessage and
            // TimeMessage getters read it.
            _resources = new ResourceDictionary();
            _resources.Source = new Uri("pack://application:,,," + "/Ops;component/Resources.xaml");

            // The title resource's format placeholder is filled with the entry assembly's major
            // version.
            this.Title = string.Format(_resources["ErrorMessageWindowTitle"].ToString(), Assembly.GetEntryAssembly().GetName().Version.Major.ToString());
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            this.DataContext = this;
            ErrorMessage = error;

            Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled,
                        Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()),
                                                        new StackFrame(true).GetFileLineNumber(), 
                                                        "TRACE", "ErrorMessageWindow(): Before creating the waiting thread");

            // A foreground STA thread; its apartment state has to be set before Start, since .NET
            // rejects setting it on a running thread.
            waitErrorThread = new Thread(waitForClosing);
            waitErrorThread.SetApartmentState(System.Threading.ApartmentState.STA);
            waitErrorThread.Start();

            Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled,
                         Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()),
                                                         new StackFrame(true).GetFileLineNumber(), 
                                                         "TRACE", "ErrorMessageWindow(): After starting the waiting thread");
            Topmost = true;
                 
        }

        private void waitForClosing()
        {
            // SecondsLeft goes 10, 9, ... 1, each value shown for one second; 0 is never assigned.
            for (int i = 0; i < waitForSeconds; i++)
            {
                SecondsLeft = waitForSeconds - i;
                System.Threading.Thread.Sleep(1000);
            }

            Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled,
                         Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()),
                                                         new StackFrame(true).GetFileLineNumber(), 
                                                         "TRACE", "waitForClosing: Before closing the error message window");
            // DialogResult belongs to the UI thread, so the worker marshals the change through
            // Invoke; in WPF, setting it closes a window shown with ShowDialog.
            this.Dispatcher.Invoke((Action)(() =>
            {
                DialogResult = true;                
            }));

        }

        /// <summary>
        /// Setting DialogResult closes the dialog, which raises Window_Closing and stops the
        /// countdown thread.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;            
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            waitErrorThread.Abort();
        }

        private string GetErrorMessage(string errorMessage)
        {            
            try
            {
                // Convert.ToInt32 throws on non-numeric text, which falls to the catch below; a
                // null string converts to 0 and goes through the switch like any other code.
                ErrorType type = (ErrorType)Convert.ToInt32(errorMessage);

                switch (type)
                {
                    case ErrorType.CouldNotAuthenticate: return _resources["CouldNotAuthenticate"].ToString();
                    case ErrorType.CouldNotConectToSourceFile: return _resources["CouldNotConectToSourceFile"].ToString();
                    // The only message formatted with extra data: the entry assembly's major
                    // version.
                    case ErrorType.CouldNotConnectToWafService: return string.Format(_resources["CouldNotConnectToWafService"].ToString(),
                                                                                Assembly.GetEntryAssembly().GetName().Version.Major.ToString());
                    case ErrorType.CouldNotImpersonate: return _resources["CouldNotImpersonate"].ToString();
                    case ErrorType.CouldNotReadSourceFile: return _resources["CouldNotReadSourceFile"].ToString();
                    case ErrorType.DifferentPresetType: return _resources["DifferentPresetType"].ToString();
                    case ErrorType.EmptyFileName: return _resources["EmptyFileName"].ToString();
                    case ErrorType.FTPGetStream: return _resources["FTPGetStream"].ToString();
                    case ErrorType.FTPInvalidPath: return _resources["FTPInvalidPath"].ToString();
                    case ErrorType.NullInteractivePassword: return _resources["NullInteractivePassword"].ToString();
                    case ErrorType.PresetNotFound: return _resources["PresetNotFound"].ToString();
                    case ErrorType.InvalidRecepients: return _resources["InvalidRecepients"].ToString();
                    case ErrorType.InexistentFiles: return _resources["InexistentFiles"].ToString();
                    case ErrorType.CouldNotSendEmail: return _resources["CouldNotSendEmail"].ToString();
                    case ErrorType.InvalidLicenseFile: return _resources["InvalidLicenseFile"].ToString();
                    case ErrorType.InexistentPDFFile: return _resources["InexistentPDFFile"].ToString();
                    case ErrorType.InvalidCredentials: return _resources["InvalidCredentials"].ToString();
                    case ErrorType.TokenResponse: return _resources["TokenResponse"].ToString();
                    case ErrorType.Unauthorized: return _resources["Unauthorized"].ToString();
                    case ErrorType.Cancel: return _resources["Cancel"].ToString();
                    case ErrorType.GenerateEmail: return _resources["GenerateEmail"].ToString();
                }
                // Numeric codes not listed above are shown as their raw number text.
                return errorMessage;
            }
            catch
            {
                return errorMessage;
            }
        }
    }
}
