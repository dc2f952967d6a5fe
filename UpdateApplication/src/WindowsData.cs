using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace UpdateApplication
{
    /// <summary>
    /// This class is defining the datatype of an Item member that a list recieves for
    /// Links
    /// </summary>
    public class LinkTreeItem
    {
        /// <summary>
        /// Hyperlink address
        /// </summary>
        public Uri LinkURI { get; set; }        
        
        /// <summary>
        /// Hyperlink description
        /// </summary>
        public string LinkDescription { get; set; }

        /// <summary>
        /// List containing the current Link Summaries
        /// </summary>
        public ObservableCollection<SummaryItem> Summaries { get; set; }

        /// <summary>
        /// Hyperlink image icon
        /// </summary>
        public ImageSource LinkImageUri { get; set; }

        public bool HasExpender { get; set; }
    }

    /// <summary>
    /// This class is defining the datatype of an Item menber that a list recieves for
    /// Summaries
    /// </summary>
    public class SummaryItem
    {
        /// <summary>
        /// Description of the summary(text)
        /// </summary>
        public string Summary { get; set; }

    }

    /// <summary>
    /// This class is defining the datatype of an Item member that a list recieves for
    /// News Data (Label and a List of links)
    /// </summary>
    public class NewsTreeItem
    {
        #region ConstructorHandler

        /// <summary>
        /// Class Constructor that also initializes the data list for links
        /// </summary>
        public NewsTreeItem()
        {
            NewsLinks = new ObservableCollection<LinkTreeItem>();
        }

        #endregion

        /// <summary>
        /// Description of the news Family(text)
        /// </summary>
        public string NewsDescription { get; set; }

        /// <summary>
        /// List containing the links for the current news family
        /// </summary>
        public ObservableCollection<LinkTreeItem> NewsLinks { get; set; }
    }

    /// <summary>
    /// This Class defines data members(text and icon) for information
    /// </summary>
    public class InfoTreeItem
    {
        /// <summary>
        /// Description of the information(text)
        /// </summary>
        public string InfoDescription { get; set; }

        /// <summary>
        /// Icon with the informatio symbol
        /// </summary>
        public ImageSource InfoImageUri { get; set; }
    }

    /// <summary>
    /// This Class defines data for a version item in the list
    /// </summary>
    public class VersionTreeItem
    {/// <summary>
        /// Class Constructor that also initializes the data list for links
        /// </summary>
        public VersionTreeItem()
        {
            VersionsLinks = new ObservableCollection<InfoTreeItem>();
        }

        /// <summary>
        /// Address of the version
        /// </summary>
        public Uri VersionURI { get; set; }

        /// <summary>
        /// Description of the version History(text)
        /// </summary>
        public string VersionDescription { get; set; }

        /// <summary>
        /// Is the Item expanded
        /// </summary>
        public bool IsExpandedItem { get; set; }

        /// <summary>
        /// List containing the version features links for the current version
        /// </summary>
        public ObservableCollection<InfoTreeItem> VersionsLinks { get; set; }

    }

    /// <summary>
    /// This Class defines data for a version history item
    /// </summary>
    public class VersionHistoryTreeItem
    {/// <summary>
        /// Class Constructor that also initializes the data list for links
        /// </summary>
        public VersionHistoryTreeItem()
        {
            VersionsHistoryLinks = new ObservableCollection<VersionTreeItem>();
        }

        /// <summary>
        /// Is the Item expanded
        /// </summary>
        public bool IsExpandedItem { get; set; }

        /// <summary>
        /// Description of the version(text)
        /// </summary>
        public string VersionHistoryDescription { get; set; }

        /// <summary>
        /// List containing the version versions History for the current addon
        /// </summary>
        public ObservableCollection<VersionTreeItem> VersionsHistoryLinks { get; set; }

    }
}
