/*
 * Holds one user's row in the export list: name, domain, identifier and a flag for whether that
 * user's private presets go into the export. Each setter stores the value and then raises
 * PropertyChanged with the property's name, so bound controls refresh after every assignment, even
 * when the new value equals the old one.
 */
using System.Windows;
using System.Windows.Controls;
using ServiceClient.WAFService;
using System.ComponentModel;
using System;

namespace ProfileManager
{
    /// <summary>
    ///Class used for export users that contains all user info
    /// </summary>
    public class ExportProfile:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check lets a setter run before any control has subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string userName;
        private string domain;
        private bool toBeExported;
        /// <summary>
        /// Copied from the service's User record when the list is built, and later passed back to
        /// fetch this user's private presets.
        /// </summary>
        private Guid userId;

        public string UserName 
        {
            get { return this.userName; }
            set
            {
                this.userName = value;
                this.OnPropertyChanged("UserName");
            }
        }

        public string Domain
        {
            get { return this.domain; }
            set
            {
                this.domain = value;
                this.OnPropertyChanged("Domain");
            }
        }

        public bool ToBeExported
        {
            get { return this.toBeExported; }
            set
            {
                this.toBeExported = value;
                this.OnPropertyChanged("ToBeExported");
            }
        }

        public Guid UserId
        {
            get { return this.userId; }
            set
            {
                this.userId = value;
                this.OnPropertyChanged("UserId");
            }
        }
    }

}
