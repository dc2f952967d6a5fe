/*
 * Holds one printer's settings as a bindable object. Each property setter stores its value and
 * raises PropertyChanged with the property's name, so bound views refresh. The page-size
 * properties are linked: choosing a page from PageSizes, or switching to existing-size mode,
 * copies that page's name, description, width, height and ID into the Page* properties, while
 * custom mode moves PageSizeID past PageSize.MaxSizeID. The list constructor fills in defaults and
 * picks a starting page from the user's regional setting and a starting resolution from the saved
 * one. After PageSizeID or SelectedPageResolution has been set directly, SelectPageSize and
 * SelectPageResolution re-link them to the lists, and CopyPrinter copies the settings into a new
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Win32;

namespace Ops
{
    public class PrinterData : INotifyPropertyChanged
    {
        /// <summary>
        /// Plain public field, so assigning it raises no PropertyChanged; CopyPrinter copies it
        /// like the properties.
        /// </summary>
        public string Guid;
        private string _printer;
        private string _port;
        /// <summary>
        /// Kept as the opposite of _useExistingPageSize by both mode setters, which write each
        /// other's field directly.
        /// </summary>
        private bool _useCustomPageSize;
        private bool _useExistingPageSize;
        private ObservableCollection<NovaPDFUtils.NovaUtil.PageSize> _pageSizes;
        private NovaPDFUtils.NovaUtil.PageSize _selectedPageSize;
        private double _pageWidth;
        private double _pageHeight;
        private Unit _pageUnit;
        private string _pageName;
        private string _pageDescription;
        /// <summary>
        /// Either the ID of a page from PageSizes or, in custom mode, PageSize.MaxSizeID + 1.
        /// </summary>
        private int _pageSizeID;
        private ObservableCollection<int> _pageResolutions;
        private int _selectedPageResolution;
        private int _copies;
        private PaperOrientation _orientation;
        private bool _collate;
        private int _scale;
        private int _maxCopies;
        private bool _allowPaperChange;
        private bool _allowResolutionChange;
        private bool _allowCopiesChange;
        private bool _allowCollateChange;
        private bool _allowScaleChange;
        private bool _allowOrientationChange;
        private bool _sharedPrinter;
        private string _sharedPrinterName;
        private bool _defaultPrinter;
        private bool _hasActiveProfile;
        private string _activeProfile;
        private bool _allowPrivateProfiles;
        private bool _showSelectProfile;
        private bool _allowHideDialog;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check lets setters run safely before any handler has subscribed, for example
        /// inside the constructors.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Printer
        {
            get { return _printer; }
            set
            {
                _printer = value;
                OnPropertyChanged("Printer");
            }
        }

        public string Port
        {
            get { return _port; }
            set
            {
                _port = value;
                OnPropertyChanged("Port");
            }
        }

        public bool UseCustomPageSize
        {
            get { return _useCustomPageSize; }
            // Writes _useExistingPageSize rather than the UseExistingPageSize property, so the
            // other setter's page copy does not run and the two setters cannot call each other
            // endlessly. Note that only the UseCustomPageSize change is announced here.
            set
            {
                _useCustomPageSize = value;
                _useExistingPageSize = !value;
                if (UseCustomPageSize)
                {
                    // Turning custom mode on gives an ID one past the largest known page ID, so it
                    // cannot match any entry in PageSizes; turning it off leaves PageSizeID as it
                    // was.
                    PageSizeID = NovaPDFUtils.NovaUtil.PageSize.MaxSizeID + 1;
                }
                OnPropertyChanged("UseCustomPageSize");
            }
        }

        public bool UseExistingPageSize
        {
            get { return _useExistingPageSize; }
            set
            {
                _useExistingPageSize = value;
                _useCustomPageSize = !value;
                // With no page selected, the flag changes but the Page* values are left as they
                // are.
                if (_useExistingPageSize && SelectedPageSize != null)
                {
                    PageName = SelectedPageSize.Name;
                    PageDescription = SelectedPageSize.Description;
                    PageWidth = SelectedPageSize.Width;
                    PageHeight = SelectedPageSize.Height;
                    PageSizeID = SelectedPageSize.ID;
                }
                OnPropertyChanged("UseExistingPageSize");
            }
        }

        public ObservableCollection<NovaPDFUtils.NovaUtil.PageSize> PageSizes
        {
            get { return _pageSizes; }
            set
            {
                _pageSizes = value;
                OnPropertyChanged("PageSizes");
            }
        }

        public NovaPDFUtils.NovaUtil.PageSize SelectedPageSize
        {
            get { return _selectedPageSize; }
            // Assigning null clears the selection but leaves the Page* values from the previous
            // page in place.
            set
            {
                _selectedPageSize = value;
                if (_selectedPageSize != null)
                {
                    PageName = _selectedPageSize.Name;
                    PageDescription = _selectedPageSize.Description;
                    PageWidth = _selectedPageSize.Width;
                    PageHeight = _selectedPageSize.Height;
                    PageSizeID = _selectedPageSize.ID;
                }
                OnPropertyChanged("SelectedPageSize");
            }
        }

        public double PageWidth
        {
            get { return _pageWidth; }
            set
            {
                _pageWidth = value;
                OnPropertyChanged("PageWidth");
            }
        }

        public double PageHeight
        {
            get { return _pageHeight; }
            set
            {
                _pageHeight = value;
                OnPropertyChanged("PageHeight");
            }
        }

        public Unit PageUnit
        {
            get { return _pageUnit; }
            set
            {
                _pageUnit = value;
                OnPropertyChanged("PageUnit");
            }
        }

        public string PageName
        {
            get { return _pageName; }
            set
            {
                _pageName = value;
                OnPropertyChanged("PageName");
            }
        }

        public string PageDescription
        {
            get { return _pageDescription; }
            set
            {
                _pageDescription = value;
                OnPropertyChanged("PageDescription");
            }
        }

        public int PageSizeID
        {
            get { return _pageSizeID; }
            set
            {
                _pageSizeID = value;
                OnPropertyChanged("PageSizeID");
            }
        }

        public ObservableCollection<int> PageResolutions
        {
            get { return _pageResolutions; }
            set
            {
                _pageResolutions = value;
                OnPropertyChanged("PageResolutions");
            }
        }

        public int SelectedPageResolution
        {
            get { return _selectedPageResolution; }
            set
            {
                _selectedPageResolution = value;
                OnPropertyChanged("SelectedPageResolution");
            }
        }

        public int Copies
        {
            get { return _copies; }
            set
            {
                _copies = value;
                OnPropertyChanged("Copies");
            }
        }

        public PaperOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                OnPropertyChanged("Orientation");
            }
        }

        public bool Collate
        {
            get { return _collate; }
            set
            {
                _collate = value;
                OnPropertyChanged("Collate");
            }
        }

        public int Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                OnPropertyChanged("Scale");
            }
        }

        public int MaxCopies
        {
            get { return _maxCopies; }
            set
            {
                _maxCopies = value;
                OnPropertyChanged("MaxCopies");
            }
        }

        public bool AllowPaperChange
        {
            get { return _allowPaperChange; }
            set
            {
                _allowPaperChange = value;
                OnPropertyChanged("AllowPaperChange");
            }
        }

        public bool AllowResolutionChange
        {
            get { return _allowResolutionChange; }
            set
            {
                _allowResolutionChange = value;
                OnPropertyChanged("AllowResolutionChange");
            }
        }

        public bool AllowCopiesChange
        {
            get { return _allowCopiesChange; }
            set
            {
                _allowCopiesChange = value;
                OnPropertyChanged("AllowCopiesChange");
            }
        }

        public bool AllowCollateChange
        {
            get { return _allowCollateChange; }
            set
            {
                _allowCollateChange = value;
                OnPropertyChanged("AllowCollateChange");
            }
        }

        public bool AllowScaleChange
        {
            get { return _allowScaleChange; }
            set
            {
                _allowScaleChange = value;
                OnPropertyChanged("AllowScaleChange");
            }
        }

        public bool AllowOrientationChange
        {
            get { return _allowOrientationChange; }
            set
            {
                _allowOrientationChange = value;
                OnPropertyChanged("AllowOrientationChange");
            }
        }

        public bool SharedPrinter
        {
            get { return _sharedPrinter; }
            set
            {
                _sharedPrinter = value;
                OnPropertyChanged("SharedPrinter");
            }
        }

        public string SharedPrinterName
        {
            get { return _sharedPrinterName; }
            set
            {
                _sharedPrinterName = value;
                OnPropertyChanged("SharedPrinterName");
            }
        }

        public bool DefaultPrinter
        {
            get { return _defaultPrinter; }
            set
            {
                _defaultPrinter = value;
                OnPropertyChanged("DefaultPrinter");
            }
        }

        public bool HasActiveProfile
        {
            get { return _hasActiveProfile; }
            set
            {
                _hasActiveProfile = value;
                OnPropertyChanged("HasActiveProfile");
            }
        }

        public string ActiveProfile
        {
            get { return _activeProfile; }
            set
            {
                _activeProfile = value;
                OnPropertyChanged("ActiveProfile");
            }
        }

        public bool AllowPrivateProfiles
        {
            get { return _allowPrivateProfiles; }
            set
            {
                _allowPrivateProfiles = value;
                OnPropertyChanged("AllowPrivateProfiles");
            }
        }

        public bool ShowSelectProfile
        {
            get { return _showSelectProfile; }
            set
            {
                _showSelectProfile = value;
                OnPropertyChanged("ShowSelectProfile");
            }
        }

        public bool AllowHideDialog
        {
            get { return _allowHideDialog; }
            set
            {
                _allowHideDialog = value;
                OnPropertyChanged("AllowHideDialog");
            }
        }

        public PrinterData()
        {
        }

        /// <summary>
        /// Sets UseExistingPageSize first, while SelectedPageSize is still null, so no page is
        /// copied yet. The blank Page* values set next are then overwritten by whichever page gets
        /// selected below. With an empty pages list nothing is selected, and the Page* values stay
        /// blank and zero.
        /// </summary>
        public PrinterData(List<NovaPDFUtils.NovaUtil.PageSize> pages, List<int> resolutions)
        {
            Printer = "";
            Port = "";
            UseExistingPageSize = true;
            AllowPrivateProfiles = true;
            ShowSelectProfile = false;
            AllowHideDialog = true;

            PageName = "";
            PageDescription = "";
            PageWidth = 0;
            PageUnit = Unit.Centimeters;
            PageHeight = 0;
            PageSizeID = 0;

            PageSizes = new ObservableCollection<NovaPDFUtils.NovaUtil.PageSize>();
            foreach (NovaPDFUtils.NovaUtil.PageSize page in pages)
            {
                PageSizes.Add(page);
            }

            if (PageSizes.Count > 0)
            {
                int countryCode = GetCountryCode();
                if (countryCode > -1)
                {
                    // Country codes 1, 2, 50–59 and 500–599 choose the page named "Letter" and any
                    // other code chooses "A4"; a code of -1 skips the name lookup. For example, 1
                    // gives Letter and 44 gives A4.
                    if (countryCode == 1 || countryCode == 2 || (countryCode >= 50 && countryCode < 60) || (countryCode >= 500 && countryCode < 600))
                    {
                        SelectedPageSize = GetPageByName("Letter");
                    }
                    else
                    {
                        SelectedPageSize = GetPageByName("A4");
                    }
                }

                // Covers a failed registry read and a list with no page of the wanted name, for
                // example a list lacking "A4" when the code is 44.
                if (SelectedPageSize == null)
                    SelectedPageSize = PageSizes[0];
            }

            PageResolutions = new ObservableCollection<int>();
            foreach (int res in resolutions)
            {
                PageResolutions.Add(res);
            }
            // The shared saved value is used as is, even if it is not in the list; only -1 falls
            // back to the first entry, and with an empty list it stays -1.
            SelectedPageResolution = NovaPDFUtils.NovaUtil.PageSize.SavedResolution;
            if (SelectedPageResolution == -1 && PageResolutions.Count > 0)
            {
                SelectedPageResolution = PageResolutions[0];
            }

            Copies = 1;
            Orientation = PaperOrientation.Portrait;
            Collate = false;
            Scale = 100;
            // 65535 is the largest value an unsigned 16-bit count can hold.
            MaxCopies = 65535;

            AllowPaperChange = true;
            AllowResolutionChange = true;
            AllowCopiesChange = true;
            AllowCollateChange = true;
            AllowScaleChange = true;
            AllowOrientationChange = true;
            SharedPrinter = false;
        }

        /// <summary>
        /// Requires PageSizes to be set, so it is meant for instances built with the list
        /// constructor. On a match, the SelectedPageSize setter overwrites the Page* values with
        /// that page's values. Existing mode is turned on only if custom mode is off, so a custom
        /// size whose ID happens to match stays custom.
        /// </summary>
        public void SelectPageSize()
        {
            foreach (NovaPDFUtils.NovaUtil.PageSize page in PageSizes)
            {
                if (PageSizeID == page.ID)
                {
                    SelectedPageSize = page;
                    if (!UseCustomPageSize)
                    {
                        UseExistingPageSize = true;
                    }
                    break;
                }
            }

            // If no ID matched and nothing was selected before, the current Page* values become a
            // new page object. Setting UseCustomPageSize afterwards changes PageSizeID to
            // MaxSizeID + 1, but the new object keeps the old ID. If no ID matched and a page was
            // already selected, nothing changes.
            if (SelectedPageSize == null)
            {
                SelectedPageSize = new NovaPDFUtils.NovaUtil.PageSize
                {
                    Name = PageName,
                    Description = PageDescription,
                    ID = PageSizeID,
                    Width = PageWidth,
                    Height = PageHeight
                };
                UseCustomPageSize = true;
            }
        }

        /// <summary>
        /// Assigning the same value back changes nothing; its only effect is to raise
        /// PropertyChanged for SelectedPageResolution, once for each matching entry. A value
        /// missing from the list is left alone and raises nothing.
        /// </summary>
        public void SelectPageResolution()
        {
            foreach (int res in PageResolutions)
            {
                if (res == SelectedPageResolution)
                {
                    SelectedPageResolution = res;
                }
            }
        }

        /// <summary>
        /// The new instance comes from the empty constructor, so it has no subscribers and its
        /// setters raise no events. PageSizes, PageResolutions and SelectedPageSize are assigned by
        /// reference, so both instances share the same collections and page object.
        /// </summary>
        public void CopyPrinter(out PrinterData to)
        {
            to = new PrinterData();
            to.Printer = Printer;
            to.Port = Port;
            to.HasActiveProfile = HasActiveProfile;
            to.ActiveProfile = ActiveProfile;
            to.DefaultPrinter = DefaultPrinter;
            to.Guid = Guid;
            to.AllowPrivateProfiles = AllowPrivateProfiles;
            to.ShowSelectProfile = ShowSelectProfile;
            to.AllowHideDialog = AllowHideDialog;

            // Setting the mode flags before PageSizeID means the copied ID replaces the MaxSizeID
            // + 1 that custom mode would write. At this point to.SelectedPageSize is still null,
            // so existing mode copies no page yet.
            to.UseCustomPageSize = UseCustomPageSize;
            to.UseExistingPageSize = UseExistingPageSize;
            to.PageName = PageName;
            to.PageDescription = PageDescription;
            to.PageWidth = PageWidth;
            to.PageHeight = PageHeight;
            to.PageUnit = PageUnit;
            to.PageSizeID = PageSizeID;
            to.PageSizes = PageSizes;
            // When the selected page is not null, this overwrites the Page* values assigned just
            // above with that page's values. The copy can therefore differ from the source when
            // its Page* values had drifted from the selection.
            to.SelectedPageSize = SelectedPageSize;
            to.PageResolutions = PageResolutions;
            to.SelectedPageResolution = SelectedPageResolution;
            to.Copies = Copies;
            to.Orientation = Orientation;
            to.Collate = Collate;
            to.Scale = Scale;
            to.MaxCopies = MaxCopies;
            to.AllowPaperChange = AllowPaperChange;
            to.AllowResolutionChange = AllowResolutionChange;
            to.AllowCopiesChange = AllowCopiesChange;
            to.AllowCollateChange = AllowCollateChange;
            to.AllowOrientationChange = AllowOrientationChange;
            to.AllowScaleChange = AllowScaleChange;
            to.SharedPrinter = SharedPrinter;
            to.SharedPrinterName = SharedPrinterName;
        }

        /// <summary>
        /// Reads the iCountry value under HKEY_CURRENT_USER\Control Panel\International. A missing
        /// key makes OpenSubKey return null, and a missing or non-numeric value also throws; every
        /// such failure is caught and returns -1.
        /// </summary>
        private int GetCountryCode()
        {
            try
            {
                string key = @"Control Panel\International";
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(key))
                {
                    return Convert.ToInt32(regKey.GetValue("iCountry").ToString());
                }
            }
            catch
            {
                return -1;
            }
        }

        private NovaPDFUtils.NovaUtil.PageSize GetPageByName(string name)
        {
            // Exact, case-sensitive comparison; the first page with the name wins, and null means
            // none matched.
            foreach (NovaPDFUtils.NovaUtil.PageSize page in PageSizes)
            {
                if (page.Name == name)
                {
                    return page;
                }
            }
            return null;
        }
    }
}
