// Stand-in for the TaskbarManager of the Windows API Code Pack (not on the package feed): only the
// member the updater calls. It sets no application id, so Windows groups the window under its own
// program in the taskbar.
using System;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class TaskbarManager
    {
        private static readonly TaskbarManager instance = new TaskbarManager();

        public static TaskbarManager Instance
        {
            get { return instance; }
        }

        public void SetApplicationIdForSpecificWindow(IntPtr windowHandle, string appId)
        {
        }
    }
}
