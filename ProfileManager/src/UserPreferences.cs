/*
 * Keeps window placement backed by the application's Properties.Settings store. The constructor
 * loads stored values, running a one-time settings upgrade when flagged, then shrinks the window
 * to the virtual screen and pulls it back into view. Save writes the fields back. SizeToFit must
 * run before MoveIntoView, because the positioning math uses the clamped height and width.
 */
using System.IO;
using System.Windows;
using System.Configuration;

namespace ProfileManager
{
    public class UserPreferences
    {
        private bool _maximized;
        private double _windowTop;
        private double _windowLeft;
        private double _windowHeight;
        private double _windowWidth;
        private bool _upgradeRequired;

        public bool Maximized
        {
            get { return _maximized; }
            set { _maximized = value; }
        }

        public double WindowTop
        {
            get { return _windowTop; }
            set { _windowTop = value; }
        }
        public double WindowLeft
        {
            get { return _windowLeft; }
            set { _windowLeft = value; }

        }
        public double WindowHeight
        {
            get { return _windowHeight; }
            set { _windowHeight = value; }
        }
        public double WindowWidth
        {
            get { return _windowWidth; }
            set { _windowWidth = value; }

        }
        public bool UpgradeRequired
        {
            get { return _upgradeRequired;}
            set { _upgradeRequired = value;}
        }


        public UserPreferences()
        {
            Load();
            SizeToFit();
            MoveIntoView();
        }

        /// <summary>
        /// Retries until the settings load. On ConfigurationErrorsException it deletes the file the
        /// exception names and loops again. If the deletion fails, including when no file name is
        /// given, the original exception is rethrown.
        /// </summary>
        private void Load()
        {
            bool ready = false;
            while (!ready)
            {
                try
                {
                    // Opening the per-user configuration only probes whether the file can be read.
                    // A bad file throws here before any setting is touched, and the returned
                    // settings are never used.
                    var appSettings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).AppSettings;
                    ready = true;
                    // Upgrade pulls values from an earlier settings store into the current one.
                    // Clearing the flag and saving makes this happen only once.
                    if (Properties.Settings.Default.UpgradeRequired)
                    {
                        Properties.Settings.Default.Upgrade();
                        Properties.Settings.Default.UpgradeRequired = false;
                        Properties.Settings.Default.Save();
                    }

                    _windowTop = Properties.Settings.Default.WindowTop;
                    _windowLeft = Properties.Settings.Default.WindowLeft;
                    _windowHeight = Properties.Settings.Default.WindowHeight;
                    _windowWidth = Properties.Settings.Default.WindowWidth;
                    _maximized = Properties.Settings.Default.Maximized;
                    _upgradeRequired = Properties.Settings.Default.UpgradeRequired;

                }
                catch (ConfigurationErrorsException e)
                {
                   
                   try
                   {
                       var fileName = e.Filename;
                       File.Delete(fileName);
                   }
                   catch
                   {
                       throw e;
                   }
                }

            }
        }

        /// <summary>
        /// Copies every field into the settings object and persists it, including UpgradeRequired,
        /// which Load has already cleared.
        /// </summary>
        public void Save()
        {
            Properties.Settings.Default.WindowTop = _windowTop;
            Properties.Settings.Default.WindowLeft = _windowLeft;
            Properties.Settings.Default.WindowHeight = _windowHeight;
            Properties.Settings.Default.WindowWidth = _windowWidth;
            Properties.Settings.Default.Maximized = _maximized;
            Properties.Settings.Default.UpgradeRequired = _upgradeRequired;
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Caps height and width at the virtual screen, which spans all monitors. For example, a
        /// stored width of 3000 on a 1920-wide virtual screen becomes 1920.
        /// </summary>
        public void SizeToFit()
        {
            if (_windowHeight > SystemParameters.VirtualScreenHeight)
                _windowHeight = SystemParameters.VirtualScreenHeight;
            if (_windowWidth > SystemParameters.VirtualScreenWidth)
                _windowWidth = SystemParameters.VirtualScreenWidth;
        }
        /// <summary>
        /// Moves the window back when its centre passes the bottom or right edge, then clamps the
        /// top-left corner to the screen origin. Example: top 1000, height 400, screen top 0,
        /// height 1080 gives a centre of 1200, which is over 1080, so top becomes 680.
        /// </summary>
        public void MoveIntoView()
        {
            if ((_windowTop + _windowHeight / 2) > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
                _windowTop = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - _windowHeight;
            if ((_windowLeft + _windowWidth / 2) > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
                _windowLeft = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - _windowWidth;
            if (_windowTop < SystemParameters.VirtualScreenTop)
                _windowTop = SystemParameters.VirtualScreenTop;
            if (_windowLeft < SystemParameters.VirtualScreenLeft)
                _windowLeft = SystemParameters.VirtualScreenLeft;

        }

    }
}
