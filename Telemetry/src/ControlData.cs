/*
 * Mutable record holding a timestamp, a window, two tab items, two free-text fields, a control
 * name and a value, with no logic of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telemetry
{
    public class ControlData
    {
        public DateTime ChangeTime { get; set; }
        public Window Window { get; set; }
        public TabItem MainTab { get; set; }
        public TabItem SecondTab { get; set; }
        public String AdditionalInfo { get; set; }
        public String SecondAdditionalInfo { get; set; }
        /// <summary>
        /// The control is kept as a string, unlike the window and tabs, which are held as object
        /// references.
        /// </summary>
        public String Control { get; set; }

        public String Value { get; set; }
    }
}
