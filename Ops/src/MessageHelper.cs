namespace Ops
{
    using System;
    using System.Runtime.InteropServices;                                                                            // requied for DLL import statements

    /// <summary>
    /// Helper class to contain the message handling methods that import and expost the underlying Win32 calls to the UI Automation 
    /// </summary>
    public class MessageHelper
    {

        /// Return Type: UINT->unsigned int
        ///lpString: LPCWSTR->WCHAR*

        public const uint EVENT_MODIFY_STATE = 0x0002;                                          // UInt32 to waste with Win32 calls easier

        public const uint WM_USER = 0x400;                                                      // UInt32 to waste with Win32 calls easier

        public const uint HWND_BROADCAST = 0xFFFF;

        [DllImport("User32.dll",EntryPoint = "RegisterWindowMessage",CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage([In()]
            [MarshalAs(UnmanagedType.LPWStr)] string lpString);

        /// Return Type: long
        ///lpClassName: LPCSTR->CHAR*
        ///lpWindowName: LPCSTR->CHAR*

        [DllImport("User32.dll",EntryPoint = "FindWindow")]
        public static extern System.Int32 FindWindow([In()]
            [MarshalAs(UnmanagedType.LPStr)] string lpClassName,  [In()] [MarshalAs(UnmanagedType.LPStr)] string lpWindowName);
        

        /// Return Type: LRESULT->LONG_PTR->_W64 long
        ///hWnd: HWND->HWND__*
        ///Msg: UINT->unsigned int
        ///wParam: WPARAM->UINT_PTR->unsigned int
        ///lParam: LPARAM->LONG_PTR->_W64 long
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage([In]int hWnd, [In]uint Msg, [In]int wParam, [In]int lParam); // no MarshalAs for int, so use them in DLL import statement so will default correctly
        

        /// Return Type: BOOL->int
        ///hWnd: HWND->HWND__*
        ///Msg: UINT->unsigned int
        ///wParam: WPARAM->UINT_PTR->unsigned int
        ///lParam: LPARAM->LONG_PTR->_W64 long
        [DllImport("User32.dll",EntryPoint = "SendNotifyMessage",CharSet = CharSet.Unicode)]
        public static extern System.Int32 SendNotifyMessage(uint hWnd, uint Msg, System.Int32 wParam, System.Int32 lParam);
        

        /// Return Type: BOOL->int
        ///hWnd: HWND->HWND__*
        ///Msg: UINT->unsigned int
        ///wParam: WPARAM->UINT_PTR->unsigned int
        ///lParam: LPARAM->LONG_PTR->_W64 long

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        [return: MarshalAsAttribute(UnmanagedType.I4)]
        public static extern int PostMessage(System.Int32 hWnd, uint Msg, int wParam, int lParam);  // PostMessage moves the message to the application and does not wait around,
        // use this version instead of SendMessage in case the underlying application handles the message but
        // for some reason the underlying applicaion does not return something to SendMessage to indicate that 
        // it has been handled. Since PostMessage does not wait around the message will remain in Window
        // queue (and not aggregate ) so the application window will pull it off the queue later on.
        /// Return Type: BOOL->int
        ///hWnd: HWND->HWND__*
        ///Msg: UINT->unsigned int
        ///wParam: WPARAM->UINT_PTR->unsigned int
        ///lParam: LPARAM->LONG_PTR->_W64 long

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(int hWnd);   // Return type marshalling defaults to Bool so okay.

        /// Return Type: BOOL->int, non-zero when the window is minimized
        [DllImport("User32.dll", EntryPoint = "IsIconic")]
        public static extern int IsIconic(System.IntPtr hWnd);

        /// Restores a minimized window
        [DllImport("User32.dll", EntryPoint = "OpenIcon")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool OpenIcon(System.IntPtr hWnd);

    



        /// Return Type: HANDLE->void*
        ///dwDesiredAccess: DWORD->unsigned int
        ///bInheritHandle: BOOL->int
        ///lpName: LPCWSTR->WCHAR*

        [DllImport("KERNEL32.DLL", EntryPoint = "OpenEvent", CharSet = CharSet.Auto)]
        public static extern System.IntPtr OpenEvent(uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);

        /// Return Type: BOOL->int
        ///hEvent: HANDLE->void*
        ///
        [DllImport("KERNEL32.DLL", EntryPoint = "SetEvent")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetEvent(System.IntPtr hEvent);


        /// <summary>
        /// Bring application to front
        /// </summary>
        /// <param name="hWnd">Window id</param>
        public bool bringAppToFront(int hWnd)
        {
            return SetForegroundWindow(hWnd);
        }


        /// <summary>
        /// Send Windows message to process
        /// </summary>
        /// <param name="hWnd">Window id</param>
        /// <param name="Msg">Message to send</param>
        /// <param name="wParam">First parameter for message</param>
        /// <param name="lParam">Second parameter for message</param>
        public int sendWindowsMessage(int hWnd, uint Msg, int wParam, int lParam)
        {
            int result = 0;                         // if not found found a window then return 0
            if(hWnd > 0)
            {
                result = MessageHelper.SendMessage(hWnd, Msg, wParam, lParam);
            }
            return result;
        }
        /// <summary>
        /// Get the window id if the process is running
        /// </summary>
        /// <param name="className">Class name to look for</param>
        /// <param name="windowName">Window name to look for</param>
        /// <returns>the Window id or zero if the process is not running</returns>
        public int getWindowId(string className, string windowName)
        {
            return MessageHelper.FindWindow(className, windowName);
        }

    }

}
