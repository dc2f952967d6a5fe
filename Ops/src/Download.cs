/*
 * Downloads an installer into the temp folder while a modal progress window is shown. When the
 * transfer completes without error or cancellation, the installer is started; otherwise the file
 * left in the temp folder is deleted. DownloadAndInstall starts the asynchronous transfer, hooks
 * the progress and completion handlers, and then blocks on ShowDialog. The progress handler writes
 * into the window held in the shared downloadWindow field. Both methods rebuild the same temp path
 * from the link, so they always refer to the same file.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Forms;
using System.Diagnostics;

namespace Ops
{
    public class Download
    {
        DownloadWindow downloadWindow;
        private string downloadLink;

        public Download(string link)
        {
            this.downloadLink = link;
        }

        public bool DownloadAndInstall(string productName, int major, int minor, int build, ImageSource icon, string version = null)
        {
            string[] tokens = downloadLink.Split('/');
            // The file name is the text after the last '/' in the link, so a link ending in
            // /setup.exe is saved as setup.exe in the temp folder.
            string installerFile = Path.GetTempPath() + "\\" + tokens[tokens.Count() - 1];
            try
            {
                // Removes a file left by an earlier run; a failure here, such as a locked file, is
                // ignored.
                if (File.Exists(installerFile))
                    File.Delete(installerFile);
            }
            catch { }
            bool result = true;
            try
            {
                WebClient client = new WebClient();
                client.DownloadFileAsync(new Uri(downloadLink), installerFile);
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
                // Without an explicit version the label shows major.minor.build, so 9, 2 and 15
                // give "9.2.15".
                if (string.IsNullOrEmpty(version))
                    downloadWindow = new DownloadWindow(productName, major.ToString() + "." + minor.ToString() + "." + build.ToString());
                else
                    downloadWindow = new DownloadWindow(productName, version);

                if (icon != null)
                    downloadWindow.Icon = icon;
                else
                {
                    // If no icon is passed, the window uses the first frame of the icon embedded
                    // in this assembly.
                    var iconResource = new IconBitmapDecoder(new Uri("pack://application:,,,/Ops;component/Images/novapdf.ico",
                        UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default);
                    downloadWindow.Icon = iconResource.Frames[0];
                }

                // Blocks until the window closes. It closes with true when the progress bar
                // reaches 100, or with false from its close button.
                downloadWindow.ShowDialog();
                // Cancelling makes the completion handler see Cancelled, so it deletes the file
                // instead of running it.
                if (downloadWindow.DialogResult == false)
                {
                    client.CancelAsync();
                    client.Dispose();
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure while starting the download or building the window reports false.
                return false;
            }
            return result;
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, and the value 100 makes the window close
            // itself.
            downloadWindow.downloadProgressBar.Value = e.ProgressPercentage;
        }

        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            string[] tokens = downloadLink.Split('/');
            string installerFile = Path.GetTempPath() + "\\" + tokens[tokens.Count() - 1];
            // Only a finished download with no cancellation and no error reaches Process.Start.
            if (e.Cancelled || e.Error != null)
            {
                try
                {
                    if (File.Exists(installerFile))
                        File.Delete(installerFile);
                }
                catch { }
            }
            else
            {
                try
                {
                    // Launches the downloaded file through the shell. A failure is shown to the
                    // user and is not passed back to the caller.
                    Process.Start(installerFile);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
