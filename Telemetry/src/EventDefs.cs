using System;

namespace Telemetry
{
    /// <summary>
    /// A dialog was closed with OK: its recorded changes are sent (info is the dialog).
    /// </summary>
    public class SaveEventDef
    {
        public delegate void SaveDelegate(object sender, EventArgs e, object info);

        public event SaveDelegate SaveEvent;

        public void Save(object info)
        {
            if (SaveEvent != null)
            {
                SaveEvent(this, EventArgs.Empty, info);
            }
        }
    }

    /// <summary>
    /// A dialog was cancelled: its recorded changes are dropped (info is the dialog).
    /// </summary>
    public class CancelEventDef
    {
        public delegate void CancelDelegate(object sender, EventArgs e, object info);

        public event CancelDelegate CancelEvent;

        public void Cancel(object info)
        {
            if (CancelEvent != null)
            {
                CancelEvent(this, EventArgs.Empty, info);
            }
        }
    }

    /// <summary>
    /// The program closes: everything still recorded is sent.
    /// </summary>
    public class CloseEventDef
    {
        public delegate void CloseDelegate(object sender, EventArgs e);

        public event CloseDelegate CloseEvent;

        public void Close()
        {
            if (CloseEvent != null)
            {
                CloseEvent(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A context menu whose items are already recorded; DeleteAtSave ones are forgotten when a
    /// window's data is sent.
    /// </summary>
    public class ContextMenuInfo
    {
        public string Id { get; set; }
        public string Parent { get; set; }
        public bool DeleteAtSave { get; set; }
    }
}
