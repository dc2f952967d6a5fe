// Stand-in for the AutoUpdater.NET library (not on the package feed): only AutoUpdater.Start(appcast).
// It reads the appcast XML (<item><version/><url/></item>), compares its version with the running
// program's and, when the appcast's is newer, tells the user and offers to open the download address.
// A failed check is ignored: an update check must not stop the program that runs it.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static async void Start(string appCast)
        {
            try
            {
                XElement item = XDocument.Parse(await new HttpClient().GetStringAsync(appCast)).Descendants("item").First();
                Version latest = new Version(((string)item.Element("version")).Trim());
                Version current = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
                if (latest <= current)
                {
                    return;
                }
                string text = "Version " + latest + " is available; this is version " + current + ". Download it now?";
                if (MessageBox.Show(text, "Update available", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Process.Start(((string)item.Element("url")).Trim());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
