/*
 * A user control of buttons that jump to the product's other tools and dialogs, shown or hidden
 * per license and edition. Setting OemID registers three change-tab message ids. Setting Edition
 * applies the license and edition rules, reading keys for whatever OemID holds at that moment.
 * Each jump button broadcasts a change-tab message when the current process is the target tool,
 * judged by entry assembly name, and otherwise starts that tool with a tab number. Dialog buttons
 * need ParentWindow, ctrlMng and Client set beforehand; they show modal windows and record the
 * open one in OpenWindow.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;


using ServiceClient.WAFService;

namespace Ops
{
    public partial class ToolsControl : UserControl, INotifyPropertyChanged
    {
        private string _oemID;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string OemID
        {
            get { return _oemID; }
            set
            {
                _oemID = value;
                // The ids go into static fields, so the last OemID assigned on any instance
                // decides the messages every instance sends.
                WM_STARTUP_CHANGE_TAB = MessageHelper.RegisterWindowMessage(_oemID + "StartupChangeTab");
                WM_PRINTERMANAGER_CHANGE_TAB = MessageHelper.RegisterWindowMessage(_oemID + "PrintersManagerChangeTab");
                WM_MONITOR_CHANGE_TAB = MessageHelper.RegisterWindowMessage(_oemID + "MonitorChangeTab");
                OnPropertyChanged("OemID");
            }
        }

        private string _selectedPrinter;

        public string SelectedPrinter
        {
            get { return _selectedPrinter; }
            set
            {
                _selectedPrinter = value;
                OnPropertyChanged("SelectedPrinter");
            }
        }

        private string _selectedPrinterGuid;

        public string SelectedPrinterGuid
        {
            get { return _selectedPrinterGuid; }
            set
            {
                _selectedPrinterGuid = value;
                OnPropertyChanged("SelectedPrinterGuid");
            }
        }

        private ObservableCollection<string> _printers;

        public ObservableCollection<string> Printers
        {
            get { return _printers; }
            set
            {
                _printers = value;
                OnPropertyChanged("Printers");
            }
        }

        private Window _parentWindow;

        public Window ParentWindow
        {
            get { return _parentWindow; }
            set
            {
                _parentWindow = value;
                OnPropertyChanged("ParentWindow");
            }
        }

        private ProductEdition _edition;

        public ProductEdition Edition
        {
            get { return _edition; }
            set
            {
                _edition = value;
                OnPropertyChanged("Edition");
                // Runs on every Edition change. It only ever collapses elements and appends
                // missing labels, so an element hidden for one edition stays hidden after
                // switching to another.
                SetAdditionalVisibility();
            }
        }

        /// <summary>
        /// Names the dialog currently shown from this control, or NoOpenWindow otherwise. Each
        /// dialog handler sets it before ShowDialog and resets it once ShowDialog returns.
        /// </summary>
        private HelpConstants _openWindow;

        public HelpConstants OpenWindow
        {
            get { return _openWindow; }
            set
            {
                _openWindow = value;
                OnPropertyChanged("OpenWindow");
            }
        }

        public WAFServiceContract Client;
        public static uint WM_STARTUP_CHANGE_TAB;
        public static uint WM_PRINTERMANAGER_CHANGE_TAB;
        public static uint WM_MONITOR_CHANGE_TAB;
        /// <summary>
        /// Must be assigned before any dialog button is used. Each dialog is registered with it,
        /// and most results are routed to its save or cancel handler.
        /// </summary>
        public Telemetry.ControlsManagement ctrlMng;
        /// <summary>
        /// Passed through to the profile manager by ManageButton_Click.
        /// </summary>
        private int _port;

        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                OnPropertyChanged("Port");
            }
        }

        private bool _sendTelemetry;

        public bool SendTelemetry
        {
            get { return _sendTelemetry; }
            set
            {
                _sendTelemetry = value;
                OnPropertyChanged("SendTelemetry");
            }
        }


        public ToolsControl()
        {
            InitializeComponent();

            DataContext = this;

            // Starts with no dialog open and an empty printer list, so the combo box binding has a
            // collection from the start.
            OpenWindow = HelpConstants.NoOpenWindow;
            Printers = new ObservableCollection<string>();
        }

        private void SetAdditionalVisibility()
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("pack://application:,,,/Ops;component/Resources.xaml");

            // Licences and printers management also require the printer-manager key. For example,
            // pdfPrinterManager "1" with pdfManageLicenses "0" hides only the licences button.
            bool printerManager = UtilOps.GetKey(OemID, "pdfPrinterManager", FileType.License) == "1";
            bool pdfManageLicences = printerManager && UtilOps.GetKey(OemID, "pdfManageLicenses", FileType.License) == "1";
            bool pdfManagePrinters = printerManager && UtilOps.GetKey(OemID, "pdfManagePrinters", FileType.License) == "1";
            bool pdfManageProfiles = UtilOps.GetKey(OemID, "pdfManageProfiles", FileType.License) == "1";
            // Inverted: the updates button is hidden when KCU reads "0" and kept for any other
            // value.
            bool pdfUpdate = UtilOps.GetKey(OemID, "KCU", FileType.License) == "0";
            bool pdfActivationButton = UtilOps.GetKey(OemID, "pdfActivationButton", FileType.License) == "1";
            bool pdfGettingStarted = UtilOps.GetKey(OemID, "pdfGettingStarted", FileType.License) == "1";

            //Manage section
            if (!pdfManageLicences)
            {
                ManageLicencesButton.Visibility = Visibility.Collapsed;
            }
            if (!pdfManagePrinters)
            {
                ManagePrintersButton.Visibility = Visibility.Collapsed;
            }
            // Without profiles management, the printer combo and the Manage button go too. With
            // it, only the profiles button still depends on the printer-manager key.
            if (!pdfManageProfiles)
            {
                ManageProfilesButton.Visibility = Visibility.Collapsed;
                PrintersComboBox.Visibility = Visibility.Collapsed;
                ManageButton.Visibility = Visibility.Collapsed;                
            }
            else
            {
                if (!printerManager)
                    ManageProfilesButton.Visibility = Visibility.Collapsed;
            }

            //Monitor section
            if (UtilOps.GetKey(OemID, "pdfMonitor", FileType.License) == "0")
            {
                // Reached only when pdfMonitor reads exactly "0"; any other value keeps the
                // monitor group.
                MonitorGroup.Visibility = Visibility.Collapsed;
            }

            //Tools section
            if (pdfUpdate)
            {
                CheckUpdatesButton.Visibility = Visibility.Collapsed;
            }

            if (!pdfActivationButton)
            {
                ActivateButton.Visibility = Visibility.Collapsed;
            }

            if (!pdfGettingStarted)
            {
                GettingStartedGroup.Visibility = Visibility.Collapsed;
            }

            //Editions
            if (Edition == ProductEdition.special)
            {
                // The whole Manage group goes when none of the three management flags is set.
                // Otherwise the group stays and the activation button is hidden instead, whatever
                // pdfActivationButton says.
                if (pdfManageLicences == false && pdfManagePrinters == false && pdfManageProfiles == false)
                {
                    ManageGroup.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ActivateButton.Visibility = Visibility.Collapsed;
                }
            }

            if (Edition == ProductEdition.novaPDF)
            {
                // The Contains check stops repeated calls from appending the same label twice; the
                // label is joined with a single space.
                if (!PrintersManagerGroupText.Text.Contains(dictionary["PrintersManagerLicencesLabel"].ToString()))
                    PrintersManagerGroupText.Text = PrintersManagerGroupText.Text + " " + dictionary["PrintersManagerLicencesLabel"].ToString();
            }
            // This edition loses the print-documents button, the Manage group and, further below,
            // Settings. Every other edition gets the batch and password labels appended to its
            // group headings.
            if (Edition == ProductEdition.doPDF)
            {
                PrintDocumentsButton.Visibility = Visibility.Collapsed;
                ManageGroup.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (!GettingStartedGroupText.Text.Contains(dictionary["GettingStartedBatchGroupLabel"].ToString()))
                    GettingStartedGroupText.Text = GettingStartedGroupText.Text + " " + dictionary["GettingStartedBatchGroupLabel"].ToString();

                if (!ToolsGroupText.Text.Contains(dictionary["PasswordGroupLabel"].ToString()))
                    ToolsGroupText.Text = ToolsGroupText.Text + " " + dictionary["PasswordGroupLabel"].ToString();
            }

            // Only for these two editions, and only while the updates button is kept, does the
            // Tools heading also name checking for updates.
            if (Edition == ProductEdition.doPDF || Edition == ProductEdition.novaPDF)
            {
                if (!pdfUpdate)
                {
                    if (!ToolsGroupText.Text.Contains(dictionary["CheckUpdatesLabel"].ToString()))
                        ToolsGroupText.Text = ToolsGroupText.Text + " " + dictionary["CheckUpdatesLabel"].ToString();
                }
            }

            if (Edition == ProductEdition.doPDF)
            {
                SettingsButton.Visibility = Visibility.Collapsed;
            }
        }

        private void PrintFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Inside the Startup tool, this broadcasts a switch to tab 1 rather than launching a
            // second copy. Elsewhere, the tool is started on tab 1.
            if (Assembly.GetEntryAssembly().GetName().Name == "Startup")
            {
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_STARTUP_CHANGE_TAB, 1, 0);
                return;
            }

            // One OemID, built from a fixed prefix, the major version and a fixed suffix, launches
            // StartupDo instead of Startup with the same tab number.
            if (OemID == "doPdf" + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "_Prilaria")
                UtilOps.StartApplication(_oemID, "StartupDo", 1);
            else
                UtilOps.StartApplication(_oemID, "Startup", 1);
        }

        private void PrintDocumentsButton_Click(object sender, RoutedEventArgs e)
        {
            if (Assembly.GetEntryAssembly().GetName().Name == "Startup")
            {
                // Same scheme as PrintFileButton_Click, with tab 2.
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_STARTUP_CHANGE_TAB, 2, 0);
                return;
            }

            if (OemID == "doPdf" + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "_Prilaria")
                UtilOps.StartApplication(_oemID, "StartupDo", 2);
            else
                UtilOps.StartApplication(_oemID, "Startup", 2);
        }

        private void ManagePrintersButton_Click(object sender, RoutedEventArgs e)
        {
            // Tab numbers for PrinterManager are 1 for printers, 2 for profiles and 3 for
            // licences. The same numbers go to StartApplication when PrinterManager is not the
            // running tool.
            if (Assembly.GetEntryAssembly().GetName().Name == "PrinterManager")
            {
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_PRINTERMANAGER_CHANGE_TAB, 1, 0);
                return;
            }
            UtilOps.StartApplication(_oemID, "PrinterManager", 1);
        }

        private void ManageLicencesButton_Click(object sender, RoutedEventArgs e)
        {
            if (Assembly.GetEntryAssembly().GetName().Name == "PrinterManager")
            {
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_PRINTERMANAGER_CHANGE_TAB, 3, 0);
                return;
            }
            UtilOps.StartApplication(_oemID, "PrinterManager", 3);
        }

        private void ManageProfilesButton_Click(object sender, RoutedEventArgs e)
        {
            if (Assembly.GetEntryAssembly().GetName().Name == "PrinterManager")
            {
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_PRINTERMANAGER_CHANGE_TAB, 2, 0);
                return;
            }
            UtilOps.StartApplication(_oemID, "PrinterManager", 2);
        }

        private void PrinterMonitorButton_Click(object sender, RoutedEventArgs e)
        {
            // Monitor tabs are 1 for the printer monitor and 2 for print history.
            if (Assembly.GetEntryAssembly().GetName().Name == "Monitor")
            {
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_MONITOR_CHANGE_TAB, 1, 0);
                return;
            }

            UtilOps.StartApplication(_oemID, "Monitor", 1);
        }
        private void PrintHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            if (Assembly.GetEntryAssembly().GetName().Name == "Monitor")
            {
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_MONITOR_CHANGE_TAB, 2, 0);
                return;
            }

            UtilOps.StartApplication(_oemID, "Monitor", 2);
        }

        private void LanguageButton_Click(object sender, RoutedEventArgs e)
        {
            // ParentWindow supplies both the icon and the owner. Unlike the other dialogs, this
            // result is not routed to ctrlMng's save or cancel handlers.
            LanguageWindow langWindow = new LanguageWindow(OemID, ParentWindow.Icon, ctrlMng, "novaPDF");
            langWindow.Owner = ParentWindow;
            this.OpenWindow = HelpConstants.Language;
            langWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ctrlMng.AddWindowEventHandlers(langWindow, false);
            // ShowDialog blocks until the dialog closes, so OpenWindow reads Language exactly
            // while the dialog is shown.
            langWindow.ShowDialog();

            this.OpenWindow = HelpConstants.NoOpenWindow;
        }
        private void CheckUpdatesButton_Click(object sender, RoutedEventArgs e)
        {
            CheckUpdatesWindow checkUpdatesWindow = new CheckUpdatesWindow(OemID, ParentWindow.Icon, "novaPDF");
            checkUpdatesWindow.Owner = ParentWindow;
            checkUpdatesWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.OpenWindow = HelpConstants.CheckUpdates;
            ctrlMng.AddWindowEventHandlers(checkUpdatesWindow, false);
            bool? result = checkUpdatesWindow.ShowDialog();
            // A true result is saved; false or null counts as a cancel.
            if (result == true)
                ctrlMng.SaveHandler.Save(checkUpdatesWindow);
            else
                ctrlMng.CancelHandler.Cancel(checkUpdatesWindow);
            this.OpenWindow = HelpConstants.NoOpenWindow;
        }
        private void PasswordButton_Click(object sender, RoutedEventArgs e)
        {
            ChangePasswordWindow changePassWindow = new ChangePasswordWindow(ParentWindow.Icon, OemID, "novaPDF");
            // The change-password dialog receives the same service client that this control holds.
            changePassWindow.client = Client;
            changePassWindow.Owner = ParentWindow;
            changePassWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.OpenWindow = HelpConstants.Password;
            ctrlMng.AddWindowEventHandlers(changePassWindow, false);
            bool? result = changePassWindow.ShowDialog();
            if (result == true)
                ctrlMng.SaveHandler.Save(changePassWindow);
            else
                ctrlMng.CancelHandler.Cancel(changePassWindow);
            this.OpenWindow = HelpConstants.NoOpenWindow;
        }
        private void ManageButton_Click(object sender, RoutedEventArgs e)
        {
            // The trailing true is passed only when the host process is PrinterManager.
            if (Assembly.GetEntryAssembly().GetName().Name == "PrinterManager")
                UtilOps.StartProfileManager(Client, OemID, Port, SelectedPrinter, SelectedPrinterGuid, true);
            else UtilOps.StartProfileManager(Client, OemID, Port, SelectedPrinter, SelectedPrinterGuid);
        }

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other launches, this passes -1 rather than a tab number and never checks
            // the host process.
            UtilOps.StartApplication( _oemID, "ActivationClient", -1);
        }

        private void PrintersComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem as string yields null when the selection is cleared.
            // SelectedPrinterGuid is left unchanged here.
            SelectedPrinter = PrintersComboBox.SelectedItem as string;
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow settingsWindow = new SettingsWindow(OemID);
            settingsWindow.Client = Client;
            // Client is assigned first because Init fetches the client path through it.
            settingsWindow.Init();
            settingsWindow.Owner = ParentWindow;
            this.OpenWindow = HelpConstants.NoOpenWindow;
            settingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            settingsWindow.Icon = ParentWindow.Icon;

            ctrlMng.AddWindowEventHandlers(settingsWindow, false);

            // OK in the window sets DialogResult true, so the settings go to the save handler;
            // Exit or closing the window goes to cancel.
            bool? result = settingsWindow.ShowDialog();
            if (result == true)
                ctrlMng.SaveHandler.Save(settingsWindow);
            else
                ctrlMng.CancelHandler.Cancel(settingsWindow);

            this.OpenWindow = HelpConstants.NoOpenWindow;
        }

    }
}
