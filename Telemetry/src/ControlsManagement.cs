/*
 * Records user interactions with WPF controls and uploads them to a remote telemetry service as
 * slash-separated paths, each with a timestamp. A window's logical tree is walked once to attach
 * handlers by control type. Each handler passes the control and a short value to AddControlChange.
 * A thread-pool worker then resolves the owning window, tab, sub-tab and extra info, and appends
 * or updates an entry in ChangedControls under Lock. Save, cancel and close events, plus an
 * optional 2-second loop on the main window, turn the pending entries into paths and hand them to
 * the shared static service client. Nothing is recorded unless both licSendFlag and regSendFlag
 * are true.
 */
using CustomControls;
using LayoutEditor;
using Microsoft.Windows.Controls;
using Microsoft.Win32;
using ServiceClient;
using ServiceClient.WAFService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media;

namespace Telemetry
{
    /// <summary>
    /// A Window subclass is used mainly for its Dispatcher, through which every read of UI state
    /// from worker threads is marshalled; Close is only called from the close handler.
    /// </summary>
    public class ControlsManagement : Window
    {
        #region Public Attributes

        /// <summary>
        /// Host code raises these event objects; the constructor subscribes the private handlers,
        /// so each field must stay the instance created there or the subscriptions are lost.
        /// </summary>
        public SaveEventDef SaveHandler;
        public CancelEventDef CancelHandler;
        public CloseEventDef CloseHandler;

        #endregion Public Attributes
        #region Attribures

        /// <summary>
        /// Pending change records not yet sent. Entries are added and updated in AddChange and
        /// removed in SaveWindowData and CancelWindowData, each under Lock; SetSendingFlag clears
        /// them.
        /// </summary>
        private List<ControlData> ChangedControls;
        /// <summary>
        /// Context menus whose items already have Click handlers, keyed by optional id and
        /// placement-target name, so the same menu is not hooked twice.
        /// </summary>
        private List<ContextMenuInfo> OpenedContextMenus;
        /// <summary>
        /// Set once the main window's tree has been hooked, so later calls for the main window only
        /// restart the periodic worker.
        /// </summary>
        private bool alreadyAddedControls;
        private IAppData AppData;
        private string oemID;
        private string appName;
        private string productName;
        /// <summary>
        /// Permission passed to the constructor; recording and sending need this and regSendFlag
        /// both true.
        /// </summary>
        private bool licSendFlag;
        /// <summary>
        /// Per-user opt-in read from the registry in TryOverwriteSendFlag and changed by
        /// SetTelemetryFlag or SetSendingFlag; the periodic loop exits as soon as it turns false.
        /// </summary>
        private bool regSendFlag;
        /// <summary>
        /// Worker that saves the main window's pending changes every SAVE_INTERVAL ms; it is
        /// replaced, and the old one cancelled, each time the main window is registered.
        /// </summary>
        private BackgroundWorker sendDataWorker;
        /// <summary>
        /// Window whose entries the periodic worker saves; it is matched by Name in SaveWindowData.
        /// </summary>
        private Window mainWindow;
        /// <summary>
        /// Enables the periodic save loop started from AddWindowEventHandlers for the main window.
        /// </summary>
        private bool periodicallySave;
        /// <summary>
        /// Defaults to 0.0, so the registry path uses major version 0 unless the constructor loads
        /// the real version.
        /// </summary>
        private Version version = new Version();

        /// <summary>
        /// Serialises the save, cancel, save-all and add paths, so ChangedControls is never changed
        /// by two workers at once.
        /// </summary>
        private object Lock = new object();

        /// <summary>
        /// Registry value names, also sent to the service to look up the machine-wide equivalents.
        /// </summary>
        private readonly string SEND_TELEMETRY_FLAG = "SendTelemetry";
        private readonly string LAST_INSTALL_SEND_TELEMETRY = "LastInstallSendTelemetry";
        /// <summary>
        /// Milliseconds between periodic saves; 2000 means the main window's pending entries are
        /// sent about every two seconds.
        /// </summary>
        private readonly int SAVE_INTERVAL = 2000;
        private readonly string TIME_CHANGED = "TimeChanged";
        private readonly string DATE_CHANGED = "DateChanged";
        private readonly string NUMERIC_SPIN_CHANGED = "NumericSpinChanged";
        /// <summary>
        /// Text and password boxes are recorded only as EMPTY or NOT_EMPTY, never with their
        /// contents.
        /// </summary>
        private readonly string EMPTY = "EMPTY";
        private readonly string NOT_EMPTY = "NOT_EMPTY";
        private readonly string CLICK = "Click";
        private readonly string SELECTION_CHANGED = "SelectionChanged";
        private readonly string DROPDOWN_BUTTON_SELECTION_CHANGED = "DropDownButtonSelectionChanged";
        private readonly string IMAGEDROPDOWN_BUTTON_SELECTION_CHANGED = "ImageDropDownButtonSelectionChanged";
        private readonly string TAB_SELECTED = "TabSelected";

        /// <summary>
        /// Shared by all instances and set by GetServiceClient; if creation failed it is never
        /// assigned, and every later call to it throws into a swallowed catch.
        /// </summary>
        private static WAFServiceContract client;

        /// <summary>
        /// Supplies the module list, module id and enabled flag passed to each Utils.WriteLog call.
        /// </summary>
        private ServiceClient.LogRegistryMonitor LogMonitor;

        #endregion Attribures

        /// <summary>
        /// The three handlers are wired regardless of canSendFlag, because each handler checks both
        /// flags when it runs. The service-related setup runs only when sending is licensed.
        /// </summary>
        public ControlsManagement(IAppData AppData, bool canSendFlag, bool periodicallySave)
        {
            // When the monitor is not installed, a background STA thread keeps retrying in
            // CheckLog, so the constructor is not blocked; as a background thread it does not keep
            // the process alive.
            LogMonitor = new ServiceClient.LogRegistryMonitor();
            if (!LogMonitor.Installed)
            {
                System.Threading.Thread LogCheckerThread = new System.Threading.Thread(CheckLog);
                LogCheckerThread.SetApartmentState(System.Threading.ApartmentState.STA);
                LogCheckerThread.IsBackground = true;
                LogCheckerThread.Start();
            }
            this.AppData = AppData;
            this.periodicallySave = periodicallySave;
            oemID = AppData.GetOemID();
            licSendFlag = canSendFlag;
            ChangedControls = new List<ControlData>();
            OpenedContextMenus = new List<ContextMenuInfo>();
            SaveHandler = new SaveEventDef();
            SaveHandler.SaveEvent += new SaveEventDef.SaveDelegate(SaveHandler_SaveEvent);
            CancelHandler = new CancelEventDef();
            CancelHandler.CancelEvent += new CancelEventDef.CancelDelegate(CancelHandler_CancelEvent);
            CloseHandler = new CloseEventDef();
            CloseHandler.CloseEvent += new CloseEventDef.CloseDelegate(CloseHandler_CloseEvent);
            // The order matters here: the client must exist and productName and version must be
            // loaded before TryOverwriteSendFlag, because it calls the service and builds the
            // registry path from these fields.
            if (licSendFlag)
            {
                appName = AppData.GetAppName();
                GetServiceClient(AppData.GetRemoteAddress());
                version = AppData.GetAppVersion();
                productName = AppData.GetProductName();
                TryOverwriteSendFlag();
            }
        }

        /// <summary>
        /// Once a minute, stops and replaces the monitor until a new one reports Installed. Stop
        /// failures are ignored so the retry always continues.
        /// </summary>
        private void CheckLog(object obj)
        {
            while (!LogMonitor.Installed)
            {
                Thread.Sleep(60000);
                try
                {
                    LogMonitor.StopRegistryMonitoring();
                }
                catch { }
                LogMonitor = new ServiceClient.LogRegistryMonitor();
            }
        }

        #region Telemetry Flag

        /// <summary>
        /// Reconciles the per-user flag with the machine-wide settings returned by the service. The
        /// machine value is copied into HKCU only when all three hold: it exists, its date is newer
        /// than the user's stored date, and it differs from the current flag. For example, a user
        /// flag of "false" with no stored date and a machine flag of "True" gives newerDate true, a
        /// mismatch, and both values are written, leaving regSendFlag true.
        /// </summary>
        private void TryOverwriteSendFlag()
        {
            Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                        new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: start");

            string oldValue = GetTelemetryFlag(Registry.CurrentUser, SEND_TELEMETRY_FLAG);

            Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: existing user flag is : " + oldValue);
            // Only a case-insensitive "true" enables sending; null, empty or any other text leaves
            // regSendFlag false.
            regSendFlag = !string.IsNullOrEmpty(oldValue) && oldValue.ToLower() == "true";

            string existingLastDate = GetTelemetryFlag(Registry.CurrentUser, LAST_INSTALL_SEND_TELEMETRY);

            Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: last date for current user is : " + existingLastDate);
            // Key holds the machine flag and Value holds its date; null means the service call
            // failed.
            var localMachineValues = GetServerLocalMachineTelemetrySettings();
            string localMachineFlag = null;
            string localMachineDate = null;
            if (localMachineValues != null)
            {
                localMachineFlag = localMachineValues.Value.Key;
                localMachineDate = localMachineValues.Value.Value;
                Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: local machine flag is  : " + localMachineFlag + " and last date " + localMachineDate);
            }

            try
            {
                bool newerDate = false;
                // An empty user date counts as older than anything. Otherwise both strings must
                // match dd/MM/yyyy HH:mm:ss exactly. A malformed or missing machine date with a
                // non-empty user date throws, and the catch below keeps the flag read from HKCU.
                if (string.IsNullOrEmpty(existingLastDate) ||
                    DateTime.ParseExact(existingLastDate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) <
                    DateTime.ParseExact(localMachineDate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))
                {
                    newerDate = true;
                    Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: newer date ");
                }
                else
                {
                    Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: no newer date ");
                }


                // Writing only on a real change of value avoids rewriting the registry on every
                // start when the flags already agree.
                if (!string.IsNullOrEmpty(localMachineFlag) && newerDate && regSendFlag != (localMachineFlag.ToLower() == "true"))
                {
                    Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: will set new flag from local machine");
                    SetTelemetryFlag(Registry.CurrentUser, SEND_TELEMETRY_FLAG, localMachineFlag);
                    SetTelemetryFlag(Registry.CurrentUser, LAST_INSTALL_SEND_TELEMETRY, localMachineDate);
                    regSendFlag = (localMachineFlag.ToLower() == "true");
                    Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: new flag set");
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(LogMonitor.LogModules, LogMonitor.ModuleID, LogMonitor.IsEnabled, Utils.LogClient, System.IO.Path.GetFileName(new StackFrame(true).GetFileName()),
                         new StackFrame(true).GetFileLineNumber(), "TRACE", "TryOverwriteSendFlag: caught exception " + ex.Message);
            }
        }


        /// <summary>
        /// Reads a value from the product subkey under the given hive, built from product name,
        /// major version and OEM id, and returns it as a string. A missing key, a missing value or
        /// any error gives null.
        /// </summary>
        private string GetTelemetryFlag(RegistryKey key, string valueName)
        {
            string existingValue = null;
            string productKeyPath = @"SOFTWARE\Prilaria\" + productName + " " + version.Major.ToString() + @"\" + oemID;

            try
            {
                RegistryKey productKey = key.OpenSubKey(productKeyPath);
                if (productKey != null && productKey.GetValueNames().Contains(valueName))
                {
                    existingValue = productKey.GetValue(valueName).ToString();
                }

                productKey.Close();
            }
            catch { }

            return existingValue;
        }

        /// <summary>
        /// Writes a string value into the same product subkey opened for writing, then mirrors the
        /// flag into regSendFlag. If the key is absent or access is denied, the exception is
        /// swallowed and regSendFlag stays unchanged.
        /// </summary>
        private void SetTelemetryFlag(RegistryKey key, string valueName, string flag)
        {
            string productKeyPath = @"SOFTWARE\Prilaria\" + productName + " " + version.Major.ToString() + @"\" + oemID;

            try
            {
                RegistryKey productKey = key.OpenSubKey(productKeyPath, true);
                productKey.SetValue(valueName, flag);
                productKey.Close();

                this.regSendFlag = (flag.ToLower() == "true");
            }
            catch { }


        }

        /// <summary>
        /// Asks the service for the machine-wide flag and date for this OEM and product; any
        /// exception, including an unset client, gives null.
        /// </summary>
        private KeyValuePair<string, string>? GetServerLocalMachineTelemetrySettings()
        {
            try
            {
                return client.GetLocalMachineTelemetrySettings(oemID, SEND_TELEMETRY_FLAG, LAST_INSTALL_SEND_TELEMETRY, productName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion Telemetry Flag

        #region Handlers

        /// <summary>
        /// Queues a send of every pending entry when sending is on, then closes this window on its
        /// dispatcher thread. The send runs on the thread pool, so Close does not wait for it.
        /// </summary>
        private void CloseHandler_CloseEvent(object sender, EventArgs e)
        {
            if (licSendFlag && regSendFlag)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(SaveAllData));
            }
            Dispatcher.Invoke(new Action(() =>
            {
                Close();
            }));
        }

        /// <summary>
        /// Drops the pending entries of the window passed in info, on the thread pool, without
        /// sending them.
        /// </summary>
        private void CancelHandler_CancelEvent(object sender, EventArgs e, object info)
        {
            if (licSendFlag && regSendFlag)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(CancelWindowData), info);
            }
        }

        /// <summary>
        /// Sends and then drops the pending entries of the window passed in info, on the thread
        /// pool.
        /// </summary>
        private void SaveHandler_SaveEvent(object sender, EventArgs e, object info)
        {
            if (licSendFlag && regSendFlag)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(SaveWindowData), info);
            }
        }

        #endregion Handlers

        #region Data

        
        /// <summary>
        /// The info argument must be a Window, because entries are matched by Window.Name. Each
        /// path is built inside Dispatcher.Invoke, which runs synchronously, so the captured loop
        /// index i is still current. A failing entry is skipped rather than ending the loop.
        /// </summary>
        private void SaveWindowData(object info)
        {
            lock (Lock)
            {
                Collection<KeyValuePair<string, DateTime>> windowData = new Collection<KeyValuePair<string, DateTime>>();
                for (int i = 0; i < ChangedControls.Count; i++)
                {
                    try
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (ChangedControls[i].Window.Name == (info as Window).Name)
                            {
                                string path = GeneratePath(ChangedControls[i]);
                                if (!string.IsNullOrEmpty(path))
                                {
                                    windowData.Add(new KeyValuePair<string, DateTime>(path, ChangedControls[i].ChangeTime));
                                }
                            }
                        }));
                    }
                    catch (Exception exc)
                    {
                        string msg = exc.Message;
                    }
                }

                try
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Removes every entry for the window, including those whose path came out
                        // empty, so none of them is sent again.
                        ChangedControls.RemoveAll(x => x.Window.Name == (info as Window).Name);
                    }));
                }
                catch (Exception exc)
                {
                    string msg = exc.Message;
                }

                SaveData(windowData, oemID);
                // Forgets context menus registered with deleteAtSave, so
                // AddContextMenuEventHandler will hook them again next time.
                OpenedContextMenus.RemoveAll(x => x.DeleteAtSave == true);
            }
        }

        /// <summary>
        /// Runs under Lock so it cannot interleave with a save of the same window.
        /// </summary>
        private void CancelWindowData(object info)
        {
            lock (Lock)
            {
                try
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        ChangedControls.RemoveAll(x => x.Window.Name == (info as Window).Name);
                    }));
                }
                catch (Exception exc)
                {
                    string msg = exc.Message;
                }
            }
        }

        /// <summary>
        /// Sends every pending entry for all windows but leaves ChangedControls unchanged.
        /// GeneratePath is called twice per entry: once to filter out empty paths and once to build
        /// the pair.
        /// </summary>
        private void SaveAllData(object info)
        {
            lock (Lock)
            {
                Collection<KeyValuePair<string, DateTime>> allData = new Collection<KeyValuePair<string, DateTime>>();
                for (int i = 0; i < ChangedControls.Count; i++)
                {
                    if (!string.IsNullOrEmpty(GeneratePath(ChangedControls[i])))
                    {
                        allData.Add(new KeyValuePair<string, DateTime>(GeneratePath(ChangedControls[i]), ChangedControls[i].ChangeTime));
                    }

                }
                SaveData(allData, oemID);
            }
        }

        /// <summary>
        /// Creates the shared client from the named endpoint configuration; a non-empty
        /// remoteAddress overrides the configured address. Errors are swallowed and the previous
        /// client is kept.
        /// </summary>
        private static void GetServiceClient(string remoteAddress)
        {
            try
            {
                if (!string.IsNullOrEmpty(remoteAddress))
                {
                    client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", remoteAddress);
                }
                else
                {
                    client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract");
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sends nothing for a null or empty collection. Service errors are swallowed, so entries
        /// already removed by the caller are lost on failure.
        /// </summary>
        internal static void SaveData(Collection<KeyValuePair<string, DateTime>> windowData, string oemID)
        {
            try
            {
                if (windowData != null && windowData.Count > 0)
                {
                    client.AddTelemetryData(oemID, windowData);
                }
            }
            catch
            {
            }
        }

        #endregion Data

        #region AddEvents

        /// <summary>
        /// Windows other than the main window are hooked on every call. The main window's tree is
        /// hooked only on the first call, but each call with isMainWindow restarts the periodic
        /// worker when periodicallySave is set.
        /// </summary>
        public void AddWindowEventHandlers(DependencyObject window, bool isMainWindow)
        {
            if (licSendFlag && regSendFlag)
            {
                if (!isMainWindow || (isMainWindow && !alreadyAddedControls))
                {
                    AddEventHandlers(window);
                    if (isMainWindow)
                        alreadyAddedControls = true;
                }

                if (isMainWindow && periodicallySave)
                {
                    if (sendDataWorker != null)
                    {
                        try
                        {
                            // Only requests cancellation; the old loop exits after its current
                            // sleep, so the old and new workers may briefly overlap, with Lock
                            // serialising their saves.
                            sendDataWorker.CancelAsync();
                        }
                        catch { }
                    }

                    // A non-Window argument leaves mainWindow null, and the later Name lookups in
                    // SaveWindowData then throw and are caught there.
                    mainWindow = window as Window;

                    sendDataWorker = new BackgroundWorker();
                    sendDataWorker.DoWork += new DoWorkEventHandler(sendDataWorker_DoWork);
                    sendDataWorker.WorkerSupportsCancellation = true;
                    sendDataWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Saves the main window's entries, then sleeps SAVE_INTERVAL, until cancelled or until
        /// either flag turns false.
        /// </summary>
        private void sendDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (licSendFlag && regSendFlag && !(sender as BackgroundWorker).CancellationPending)
            {
                SaveWindowData(mainWindow);
                Thread.Sleep(SAVE_INTERVAL);
            }
        }

        /// <summary>
        /// Reads the menu's placement target on the dispatcher and uses its name as the menu's
        /// identity. Click handlers are added to the MenuItem entries only when HasEventHandler
        /// finds no record for this id and parent, and a record is then added.
        /// </summary>
        public void AddContextMenuEventHandler(ContextMenu contextMenu, string id = null, bool deleteAtSave = false)
        {
            System.Windows.UIElement parentButton;
            if (licSendFlag && regSendFlag)
            {
                parentButton = null;
                Dispatcher.Invoke(new Action(() =>
                {
                    parentButton = ContextMenuService.GetPlacementTarget(contextMenu);
                }));
                string parentName = GetControlName(parentButton);
                if (!HasEventHandler(id, parentName))
                {
                    foreach (DependencyObject item in contextMenu.Items)
                    {
                        if (item is MenuItem)
                        {
                            (item as MenuItem).Click += new RoutedEventHandler(EventManagement_Click);
                        }
                    }

                    OpenedContextMenus.Add(new ContextMenuInfo()
                        {
                            Id = id,
                            Parent = parentName,
                            DeleteAtSave = deleteAtSave
                        });
                }
            }
        }

        /// <summary>
        /// A stored record with a null Id matches any requested id, so a menu registered without an
        /// id blocks later registrations for the same parent whatever their id.
        /// </summary>
        private bool HasEventHandler(string id, string parentName)
        {
            foreach (ContextMenuInfo menuInfo in OpenedContextMenus)
            {
                if (menuInfo.Id == null || menuInfo.Id == id)
                {
                    if (menuInfo.Parent == parentName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Recursively walks the logical tree and attaches one handler per control by type. It
        /// recurses into every DependencyObject child, including hooked ones, so nested controls
        /// are reached too. Calling it twice on the same tree adds duplicate handlers.
        /// </summary>
        private void AddEventHandlers(DependencyObject window)
        {
            IEnumerable children = LogicalTreeHelper.GetChildren(window);
            foreach (Object obj in children)
            {
                if (obj is DependencyObject)
                {
                    DependencyObject child = obj as DependencyObject;
                    // The else-if chain picks the first matching type. CheckBox and RadioButton
                    // derive from ToggleButton, so they must be tested before ToggleButton to get
                    // EventManagement_Click instead of the mouse-down handler.
                    if (obj is Button)
                    {
                        (obj as Button).Click += new RoutedEventHandler(ControlsManagement_Click);
                    }
                    else if (obj is CheckBox)
                    {
                        (obj as CheckBox).Click += new RoutedEventHandler(EventManagement_Click);
                    }
                    else if (obj is RadioButton)
                    {
                        (obj as RadioButton).Click += new RoutedEventHandler(EventManagement_Click);
                    }
                    else if (obj is TextBox)
                    {
                        (obj as TextBox).PreviewKeyUp += new System.Windows.Input.KeyEventHandler(EventManagement_PreviewKeyUp);
                    }
                    else if (obj is PasswordBox)
                    {
                        (obj as PasswordBox).PreviewKeyUp += new System.Windows.Input.KeyEventHandler(EventManagement_PreviewKeyUp);
                    }
                    else if (obj is ComboBox)
                    {
                        (obj as ComboBox).SelectionChanged += new SelectionChangedEventHandler(EventManagement_SelectionChanged);
                    }
                    else if (obj is NumericSpin)
                    {
                        (obj as NumericSpin).ValueChangedEvent += new NumericSpin.ValueChangedDelegate(ControlsManagement_ValueChangedEvent);
                    }
                    else if (obj is DropDownButton)
                    {
                        (obj as DropDownButton).DropDownListSelectionChanged += new SelectionChangedEventHandler(ControlsManagement_DropDownListSelectionChanged);
                    }
                    else if (obj is ImageDropDownButton)
                    {
                        (obj as ImageDropDownButton).DropDownListSelectionChanged += new SelectionChangedEventHandler(ControlsManagement_DropDownListSelectionChanged);
                    }
                    else if (obj is ToggleButton)
                    {
                        // A toggle named ExpandButton is recorded on Click; other toggles are
                        // recorded on PreviewMouseDown, which fires before the toggle changes
                        // state.
                        if ((obj as ToggleButton).Name == "ExpandButton")
                        {
                            (obj as ToggleButton).Click += new RoutedEventHandler(ControlsManagement_Click);
                        }
                        else 
                        {
                            (obj as ToggleButton).PreviewMouseDown += new MouseButtonEventHandler(ControlsManagement_MouseDown);
                        }
                    }
                    else if (obj is DoubleUpDown)
                    {
                        (obj as DoubleUpDown).ValueChanged += new RoutedPropertyChangedEventHandler<object>(ControlsManagement_ValueChanged);
                    }
                    else if (obj is DatePicker)
                    {
                        (obj as DatePicker).SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(ControlsManagement_SelectedDateChanged);
                    }
                    else if (obj is TimePicker)
                    {
                        (obj as TimePicker).SelectedTimeChanged += new TimeSelectedChangedEventHandler(ControlsManagement_SelectedTimeChanged);
                    }
                    else if (obj is TreeView)
                    {
                        // Only item containers that already exist at this moment get handlers;
                        // items generated later are not hooked.
                        AddTreeViewItemHandlers(obj as TreeView);
                    }
                    else if (obj is TabControl)
                    {
                        (obj as TabControl).SelectionChanged += new SelectionChangedEventHandler(TabControl_SelectionChanged);
                    }
                    
                    // Recursion happens for every child, not only unmatched ones, so controls
                    // inside hooked containers are also found.
                    AddEventHandlers(child);

                }
            }
        }

        /// <summary>
        /// Like every handler here, it records only when AppData reports user interaction, so
        /// programmatic changes are ignored; marking the event handled stops it bubbling to outer
        /// tab controls.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is TabControl)
                {
                    this.AddControlChange(sender as TabControl, TAB_SELECTED);
                    e.Handled = true;
                }
            }
        }

        private void ControlsManagement_SelectedTimeChanged(object sender, TimeSelectedChangedRoutedEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is TimePicker)
                {
                    this.AddControlChange(sender as TimePicker, TIME_CHANGED);
                }
            }
        }

        private void ControlsManagement_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is DatePicker)
                {
                    this.AddControlChange(sender as DatePicker, DATE_CHANGED);
                }
            }
        }

        /// <summary>
        /// Handled is set even when nothing is recorded, so the value change never reaches
        /// ancestors.
        /// </summary>
        private void ControlsManagement_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is DoubleUpDown)
                {
                    this.AddControlChange(sender as DoubleUpDown, NUMERIC_SPIN_CHANGED);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Button and ToggleButton both derive from ButtonBase but neither derives from the other,
        /// so at most one branch records a click.
        /// </summary>
        private void ControlsManagement_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is Button)
                {
                    this.AddControlChange(sender as Button, CLICK);
                    e.Handled = true;
                }

                if (sender is ToggleButton)
                {
                    this.AddControlChange(sender as ToggleButton, CLICK);
                    e.Handled = true;
                }
            }
        }

        private void ControlsManagement_ValueChangedEvent(object sender, EventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is NumericSpin)
                {
                    this.AddControlChange(sender as NumericSpin, NUMERIC_SPIN_CHANGED);
                }
            }
        }

        /// <summary>
        /// Shared by ordinary toggle buttons and tree view items. Toggles named dropDownButton or
        /// DropDownButton are skipped and not recorded as clicks.
        /// </summary>
        private void ControlsManagement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is ToggleButton)
                {
                    if ((sender as ToggleButton).Name != "dropDownButton" && (sender as ToggleButton).Name != "DropDownButton")
                    {
                        this.AddControlChange(sender as ToggleButton, CLICK);
                    }
                }

                // A TreeViewItem's recorded name is the name of its enclosing TreeView, found in
                // GetControlName.
                if (sender is TreeViewItem)
                {
                    this.AddControlChange(sender as TreeViewItem, CLICK);
                }
            }
        }

        /// <summary>
        /// A predefined value from AppData replaces the generic SelectionChanged label. It is read
        /// here on the UI thread, and AddChange clears it after adding a new entry.
        /// </summary>
        private void EventManagement_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is ComboBox)
                {
                    string predefinedSelectedValue = AppData.GetPredefinedSelectedValue();
                    AddControlChange(sender as ComboBox, string.IsNullOrEmpty(predefinedSelectedValue) ? SELECTION_CHANGED : predefinedSelectedValue);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Events with no added items, such as a cleared selection, are ignored and left unhandled.
        /// </summary>
        private void ControlsManagement_DropDownListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (e.AddedItems.Count > 0)
                {
                    string predefinedSelectedValue = AppData.GetPredefinedSelectedValue();
                    if (sender is DropDownButton)
                    {
                        AddControlChange(sender as DropDownButton, string.IsNullOrEmpty(predefinedSelectedValue) ? DROPDOWN_BUTTON_SELECTION_CHANGED : predefinedSelectedValue);
                    }
                    else if (sender is ImageDropDownButton)
                    {
                        AddControlChange(sender as ImageDropDownButton, string.IsNullOrEmpty(predefinedSelectedValue) ? IMAGEDROPDOWN_BUTTON_SELECTION_CHANGED : predefinedSelectedValue);
                    }

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Fires on each key release; because text-like controls are updated in place in AddChange,
        /// only the latest EMPTY or NOT_EMPTY state per box is kept.
        /// </summary>
        private void EventManagement_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is TextBox)
                {
                    string empty = string.IsNullOrEmpty((sender as TextBox).Text) ? EMPTY : NOT_EMPTY;
                    AddControlChange(sender as TextBox, empty);
                }
                else if (sender is PasswordBox)
                {
                    string empty = string.IsNullOrEmpty((sender as PasswordBox).Password) ? EMPTY : NOT_EMPTY;
                    AddControlChange(sender as PasswordBox, empty);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Check boxes and radio buttons record their state after the click as "true" or "false";
        /// an indeterminate state counts as "false".
        /// </summary>
        private void EventManagement_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.IsUserInteraction())
            {
                if (sender is RadioButton)
                {
                    string check = (sender as RadioButton).IsChecked == true ? "true" : "false";
                    AddControlChange(sender as RadioButton, check);
                }
                else if (sender is CheckBox)
                {
                    string check = (sender as CheckBox).IsChecked == true ? "true" : "false";
                    AddControlChange(sender as CheckBox, check);
                }
                else if (sender is MenuItem)
                {
                    AddControlChange(sender as MenuItem, CLICK);
                }
            }
        }

        #endregion AddEvents

        #region FindStuff

        /// <summary>
        /// Returns at once so UI handlers are not blocked; the record is built on a pool thread,
        /// and the order of concurrent records follows the order in which they get Lock.
        /// </summary>
        public void AddControlChange(DependencyObject changedControl, string value)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback((object add) =>
            {
                this.AddChange(changedControl, value);
            }));
        }

        /// <summary>
        /// Resolves the owning window, adds tab context and updates or appends an entry. If no
        /// window is found nothing is recorded, and every exception is swallowed.
        /// </summary>
        private void AddChange(DependencyObject changedControl, string value)
        {
            try
            {
                if (licSendFlag && regSendFlag)
                {
                    lock (Lock)
                    {
                        Window window = null;
                        string controlName = GetControlName(changedControl);
                        // A MenuItem is located through its ContextMenu's placement target,
                        // because the menu's own visual tree does not lead to the window. This
                        // assumes the item's Parent is a ContextMenu; otherwise the cast throws
                        // and the change is dropped.
                        if (changedControl is MenuItem)
                        {
                            ContextMenu contextMenuParent = null;
                            DependencyObject parent = null;
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                contextMenuParent = (ContextMenu)(changedControl as MenuItem).Parent;
                                parent = contextMenuParent.PlacementTarget; 
                            }));
                            window = FindWindowParent(parent) as Window;
                        }
                        else if (changedControl is Button)
                        {
                            // These two buttons are walked up the logical tree rather than the
                            // visual tree to find their window.
                            if (controlName == "NewLinkButton" || controlName == "ManageLinkButton")
                            {
                                window = FindLogicalWindowParent(changedControl) as Window;
                            }
                            else
                            {
                                window = FindWindowParent(changedControl) as Window;
                            }
                        }
                        else
                        {
                            window = FindWindowParent(changedControl) as Window;
                        }

                        if (window != null)
                        {
                            bool foundDuplicate = false;
                            TabItem tab = GetTab(window);
                            // Only value-holding controls are merged: a match on control name,
                            // window and main tab (null and null count as equal) has its value and
                            // time overwritten. Clicks always append, so repeated clicks give
                            // separate entries.
                            if (changedControl is TextBox ||
                                changedControl is CheckBox ||
                                changedControl is RadioButton ||
                                changedControl is ComboBox ||
                                changedControl is NumericSpin ||
                                changedControl is DoubleUpDown ||
                                changedControl is PasswordBox ||
                                changedControl is DatePicker ||
                                changedControl is TimePicker)
                            {
                                foreach (var item in ChangedControls)
                                {
                                    if (item.Control == controlName && item.Window == window)
                                    {
                                        if ((item.MainTab == null && tab == null) || item.MainTab == tab)
                                        {
                                            item.Value = value;
                                            item.ChangeTime = DateTime.Now;
                                            foundDuplicate = true;
                                        }
                                    }
                                }
                            }
                            // Context segments of the path depend on the control: menu items use
                            // the placement target's name, drop-down buttons use none, a control
                            // named deleteButton uses AppData's second info, and the rest use
                            // AppData's predefined info.
                            if (!foundDuplicate)
                            {
                                string additionalInfo = String.Empty;
                                string predefinedAdditionalInfo = AppData.GetAdditionalInfo();
                                string secondAdditionalInfo = String.Empty;
                                if (changedControl is MenuItem)
                                {
                                    if (String.IsNullOrEmpty(predefinedAdditionalInfo))
                                    {
                                        Dispatcher.Invoke(new Action(() =>
                                            {
                                                additionalInfo = this.GetControlName(this.FindButtonParent(changedControl));
                                            }));
                                    }
                                    else
                                    {
                                        secondAdditionalInfo = GetControlName(FindButtonParent(changedControl));
                                        additionalInfo = predefinedAdditionalInfo;
                                    }
                                }
                                else if (changedControl is DropDownButton || changedControl is ImageDropDownButton)
                                {
                                    additionalInfo = String.Empty;
                                    secondAdditionalInfo = String.Empty;
                                }
                                else if (controlName == "deleteButton")
                                {
                                    secondAdditionalInfo = AppData.GetSecondAdditionalInfo();
                                    additionalInfo = String.Empty;
                                }
                                else
                                {
                                    additionalInfo = predefinedAdditionalInfo;
                                }

                                ChangedControls.Add(new ControlData()
                                {
                                    ChangeTime = DateTime.Now,
                                    Window = window,
                                    MainTab = tab,
                                    SecondTab = tab == null ? null : GetSubTab(tab),
                                    AdditionalInfo = additionalInfo,
                                    SecondAdditionalInfo = secondAdditionalInfo,
                                    Control = controlName,
                                    Value = value
                                });

                                // Only a newly appended entry clears the predefined selection; an
                                // in-place update leaves it set.
                                AppData.SetEmptyPredefinedSelectedValue();
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds one entry with no tab or extra info and sends it straight away, bypassing
        /// ChangedControls and Lock. The path is window/control/value under the OEM and app prefix.
        /// </summary>
        public void AddSpecial(Window window, DependencyObject sender, string value)
        {
            try
            {
                if (licSendFlag && regSendFlag)
                {
                    ControlData changedControl = new ControlData()
                        {
                            ChangeTime = DateTime.Now,
                            Window = window,
                            MainTab = null,
                            SecondTab = null,
                            AdditionalInfo = String.Empty,
                            SecondAdditionalInfo = String.Empty,
                            Control = GetControlName(sender),
                            Value = value
                        };
                    string path = GeneratePath(changedControl);
                    Collection<KeyValuePair<string, DateTime>> windowData = new Collection<KeyValuePair<string, DateTime>>();
                    windowData.Add(new KeyValuePair<string, DateTime>(path, changedControl.ChangeTime));
                    if (windowData != null && windowData.Count > 0)
                    {
                        client.AddTelemetryData(oemID, windowData);
                    }

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Method which finds the selected tab of the specified window, if it has any tabs
        /// </summary>
        /// <param name="window">The window to search in</param>
        /// <returns>The selected tab item found in the window</returns>
        private TabItem GetTab(Window window)
        {
            TabItem result = null;
            TabControl tabControl = null;
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The first TabControl found depth-first in the visual tree is taken, so a
                    // window with several tab controls reports only the first one's selection.
                    tabControl = this.FindTabControlChild(window) as TabControl;
                    if (tabControl != null && tabControl.SelectedItem != null)
                    {
                        result = tabControl.SelectedItem as TabItem;
                    }
                }));
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
            return result;
        }

        /// <summary>
        /// Method which finds the selected subtab of the specified tab, if it has any subtabs
        /// </summary>
        /// <param name="tabItemParent">The tab to search in</param>
        /// <returns>The selected sub tab item found in the tab if any</returns>
        private TabItem GetSubTab(TabItem tabItemParent)
        {
            TabItem result = null;
            TabControl tabControl = null;
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Searches inside the selected tab's content; content that is not a
                    // DependencyObject gives no sub-tab.
                    tabControl = this.FindTabControlChild(tabItemParent.Content as DependencyObject) as TabControl;
                    if (tabControl != null && tabControl.SelectedItem != null)
                    {
                        result = tabControl.SelectedItem as TabItem;
                    }
                }));
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
            return result;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first TabControl, including the
        /// start node itself. Each child count and child lookup runs on the dispatcher, and errors
        /// at a node make that branch yield nothing.
        /// </summary>
        private DependencyObject FindTabControlChild(DependencyObject parent)
        {

            if (parent is TabControl)
            {
                return parent;
            }

            int count = 0;
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    count = VisualTreeHelper.GetChildrenCount(parent);
                }));
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = null;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        child = FindTabControlChild(VisualTreeHelper.GetChild(parent, i));
                    }
                    catch { };
                }));

                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Name of known control types, read on the UI thread; an unknown type or an
        /// error gives an empty string. CheckBox and RadioButton come before ToggleButton here too,
        /// but the result would be the same Name either way.
        /// </summary>
        private string GetControlName(DependencyObject control)
        {
            string name = string.Empty;
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (control is Button)
                    {
                        name = (control as Button).Name;
                    }
                    else if (control is DropDownButton)
                    {
                        name = (control as DropDownButton).Name;
                    }
                    else if (control is ImageDropDownButton)
                    {
                        name = (control as ImageDropDownButton).Name;
                    }
                    else if (control is CheckBox)
                    {
                        name = (control as CheckBox).Name;
                    }
                    else if (control is RadioButton)
                    {
                        name = (control as RadioButton).Name;
                    }
                    else if (control is TextBox)
                    {
                        name = (control as TextBox).Name;
                    }
                    else if (control is ComboBox)
                    {
                        name = (control as ComboBox).Name;
                    }
                    else if (control is NumericSpin)
                    {
                        name = (control as NumericSpin).Name;
                    }
                    else if (control is DoubleUpDown)
                    {
                        name = (control as DoubleUpDown).Name;
                    }
                    else if (control is MenuItem)
                    {
                        name = (control as MenuItem).Name;
                    }
                    else if (control is ToggleButton)
                    {
                        name = (control as ToggleButton).Name;
                    }
                    else if (control is PasswordBox)
                    {
                        name = (control as PasswordBox).Name;
                    }
                    else if (control is DatePicker)
                    {
                        name = (control as DatePicker).Name;
                    }
                    else if (control is TimePicker)
                    {
                        name = (control as TimePicker).Name;
                    }
                    else if (control is TreeViewItem)
                    {
                        // Tree view items are identified by the containing TreeView's name, so all
                        // items of one tree share a name; FindTreeViewParent returns null when
                        // there is no TreeView above.
                        name = FindTreeViewParent(control);
                    }
                    else if (control is TabControl)
                    {
                        name = (control as TabControl).Name;
                    }
                }));
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
            return name;
        }


        /// <summary>
        /// Joins OEM id, app name, window, optional main and sub tab, optional extra info, control
        /// and value with slashes; empty segments are skipped except control and value. For
        /// example, OEM1, App, SettingsWindow, tab GeneralTab, control SaveButton and value Click
        /// give OEM1/App/SettingsWindow/GeneralTab/SaveButton/Click. Any error returns an empty
        /// string, which callers drop.
        /// </summary>
        private string GeneratePath(ControlData control)
        {
            string path = string.Empty;
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        path = oemID + "/" +
                        appName + "/" +
                        control.Window.Name + ((control.MainTab != null) ? "/" + control.MainTab.Name + ((control.SecondTab != null) ? "/" + control.SecondTab.Name : "") : "") +
                        (!String.IsNullOrEmpty(control.AdditionalInfo) ? "/" + control.AdditionalInfo : "") +
                        (!String.IsNullOrEmpty(control.SecondAdditionalInfo) ? "/" + control.SecondAdditionalInfo : "") +
                        "/" + control.Control +
                        "/" + control.Value;
                    }));
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
            return path;
        }

        /// <summary>
        /// Climbs visual parents one dispatcher call at a time until a Window is found; returns
        /// null at the root.
        /// </summary>
        public DependencyObject FindWindowParent(DependencyObject child)
        {
            DependencyObject parentObject = null;

            this.Dispatcher.Invoke(new Action(() =>
            {
                parentObject = VisualTreeHelper.GetParent(child);
            }));


            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is Window)
            {
                return parentObject;
            }
            return FindWindowParent(parentObject);
        }

        /// <summary>
        /// Same climb as FindWindowParent but through logical parents, which can reach a window
        /// where the visual chain does not.
        /// </summary>
        public DependencyObject FindLogicalWindowParent(DependencyObject child)
        {
            DependencyObject parentObject = null;

            this.Dispatcher.Invoke(new Action(() =>
            {
                parentObject = LogicalTreeHelper.GetParent(child);
            }));


            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is Window)
            {
                return parentObject;
            }
            return FindLogicalWindowParent(parentObject);
        }

        /// <summary>
        /// Returns the Name of the nearest TreeView among visual ancestors, or null when none is
        /// found.
        /// </summary>
        private string FindTreeViewParent(DependencyObject child)
        {
            DependencyObject parentObject = null;

            this.Dispatcher.Invoke(new Action(() =>
            {
                parentObject = VisualTreeHelper.GetParent(child);
            }));

            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is TreeView)
            {
                return (parentObject as TreeView).Name;
            }
            return FindTreeViewParent(parentObject);
        }

        /// <summary>
        /// Climbs visual parents until a ContextMenu is reached and returns that menu's placement
        /// target, the element the menu was opened for; null if no ContextMenu is above.
        /// </summary>
        private DependencyObject FindButtonParent(DependencyObject child)
        {
            DependencyObject parentObject = null;

            this.Dispatcher.Invoke(new Action(() =>
            {
                parentObject = VisualTreeHelper.GetParent(child);
            }));

            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is ContextMenu)
            {
                DependencyObject parent = null;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    parent = ContextMenuService.GetPlacementTarget(parentObject as ContextMenu);
                }));
                return parent;
            }
            return FindButtonParent(parentObject);
        }

        /// <summary>
        /// Any exception during enumeration stops hooking the remaining items silently.
        /// </summary>
        private void AddTreeViewItemHandlers(TreeView tree)
        {
            try
            {
                for (int i = 0; i < tree.Items.Count; i++)
                {
                    TreeViewItem item = tree.ItemContainerGenerator.ContainerFromItem(tree.Items[i]) as TreeViewItem;
                    if (item != null)
                    {
                        item.PreviewMouseDown += new MouseButtonEventHandler(ControlsManagement_MouseDown);
                    }
                }
            }
            catch { }
        }

        #endregion FindStuff


        #region PublicMethods

        /// <summary>
        /// Turning sending off drops all pending entries unsent and cancels the periodic worker.
        /// Turning it on only re-enables recording; the worker restarts on the next main-window
        /// call to AddWindowEventHandlers.
        /// </summary>
        public void SetSendingFlag(bool sendingFlag)
        {
            regSendFlag = sendingFlag;
            if (!sendingFlag)
            {
                // The clear does not take Lock, so it may run while a worker is using the list.
                ChangedControls.Clear();

                try
                {
                    sendDataWorker.CancelAsync();
                }
                catch { }
            }
        }

        #endregion PublicMethods
    }
}
