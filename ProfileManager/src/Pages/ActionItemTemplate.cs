/*
 * Holds one action entry for binding: a name, its ActionComponent, the preset and component
 * currently in use, and an UpdateInfo flag. Only UpdateInfo raises PropertyChanged, so changing
 * any other property does not notify bindings.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.ActionComponentNamespace;
using WAFramework;
using LayoutEditor;

namespace ProfileManager.Pages
{
    public class ActionItemTemplate : INotifyPropertyChanged
    {
        public ActionItemTemplate() {}
        public string Name { get; set; }
        public ActionComponent ActionComponent { get; set; }

        public Preset ActualPreset
        {
            get;
            set;
        }

        public WAFramework.Component ActualComponent { get; set; } 

        private bool _updateInfo;
        public bool UpdateInfo
        {
            get { return _updateInfo; }
            set {
                // The notification fires on every assignment, even when the new value equals the
                // old one, so bindings to UpdateInfo are told again on each set.
                _updateInfo = value;
                NotifyPropertyChanged("UpdateInfo");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
