using System;
using System.ComponentModel;

namespace ProfileManager
{
    /// <summary>
    /// A row of the import window: a profile or preset of the file being imported, with the
    /// user who owns it and whether it is to be imported.
    /// </summary>
    public class ImportProfile : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool toBeImported;
        private Status status;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string ProfileName { get; set; }
        public Guid ID { get; set; }
        public string Data { get; set; }
        public bool IsProfile { get; set; }
        public bool IsPublic { get; set; }
        public bool IsVendor { get; set; }
        public DateTime LastSave { get; set; }
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }

        public Status Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
                this.OnPropertyChanged("Status");
            }
        }

        public bool ToBeImported
        {
            get { return this.toBeImported; }
            set
            {
                this.toBeImported = value;
                this.OnPropertyChanged("ToBeImported");
            }
        }
    }
}
