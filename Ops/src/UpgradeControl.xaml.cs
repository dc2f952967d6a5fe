/*
 * Reads an XML changelog from a per-version, per-oemID folder under the common application data
 * directory, decides whether a newer major version should be advertised, and builds rows of
 * feature buttons from what it finds. CheckForUpdates must run before AddFeatures, because it
 * fills the icon list, the advertised groups, the version numbers and the two links that
 * AddFeatures and the click handlers later read. A per-user registry flag, written by the hide
 * button, makes CheckForUpdates return false before any parsing. A feature click either downloads
 * and installs the new version, opens the price link with the key inserted, or opens the feature's
 * own web link.
 */
using Microsoft.Win32;
using ServiceClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Ops {
	/// <summary>
	/// One decoded icon from the changelog; GetIcon matches it on index plus pixel size, which is
	/// 16 for small and 32 for large features.
	/// </summary>
	public class FeatureIcon {
		public int index;
		public int size;
		public byte[] img;

		public FeatureIcon() {

		}

	}
	/// <summary>
	/// One advertised entry of a group; installType decides what its button does, and iconIndex
	/// with isLarge selects the icon and the button layout.
	/// </summary>
	public class Feature {
		public int iconIndex;
		public bool isLarge;

		/// <summary>
		/// Stays at the enum's default value when the type attribute is missing or is neither
		/// "install" nor "upgradekey"; featureButton_Click opens link for any value other than
		/// Upgrade and UpgradeKey.
		/// </summary>
		public InstallType installType;
		public string link;
		public string text;

		public Feature() {

		}
	}
	/// <summary>
	/// A titled set of features, shown as a 30-pixel title row followed by an 80-pixel row of
	/// buttons.
	/// </summary>
	public class Group {
		public List<Feature> features;
		public string title;

		public Group() {

		}
	}

	public partial class UpgradeControl : UserControl, INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#region vars

		/// <summary>
		/// Set true only by CheckForUpdates when the changelog's majorver exceeds the running
		/// product major part; the hide button sets it back to false.
		/// </summary>
		private bool _hasMajorVersionInfo;

		public bool HasMajorVersionInfo {
			get {
				return _hasMajorVersionInfo;
			}
			set {
				_hasMajorVersionInfo = value;
				OnPropertyChanged("HasMajorVersionInfo");
			}
		}

		private string _upgradeLink;

		public string UpgradeLink {
			get {
				return _upgradeLink;
			}
			set {
				_upgradeLink = value;
				OnPropertyChanged("UpgradeLink");
			}
		}

		/// <summary>
		/// Holds the changelog's upgradelink text and is used as a format template whose {0}
		/// receives the key on an UpgradeKey click.
		/// </summary>
		private string _upgradePrices;

		public string UpgradePrices {
			get {
				return _upgradePrices;
			}
			set {
				_upgradePrices = value;
				OnPropertyChanged("UpgradePrices");
			}
		}

		private bool _hasAdvertiseGroups;

		public bool HasAdvertiseGroups {
			get {
				return _hasAdvertiseGroups;
			}
			set {
				_hasAdvertiseGroups = value;
				OnPropertyChanged("HasAdvertiseGroups");
			}
		}

		/// <summary>
		/// Taken from the title attribute of the advertise element.
		/// </summary>
		public string MainTitle;
		/// <summary>
		/// Filled by CheckForUpdates and turned into grid rows by AddFeatures.
		/// </summary>
		List<Group> advertiseGroups = new List<Group>();
		/// <summary>
		/// Version of the advertised release, passed to the download on an install click.
		/// </summary>
		int major = 0, minor = 0, build = 0;
		/// <summary>
		/// productName and icon are stored by AddFeatures only so the install click can pass them
		/// to the download.
		/// </summary>
		string productName;
		ImageSource icon;

		List<FeatureIcon> icons = new List<FeatureIcon>();

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="UpgradeControl"/> class.
		/// </summary>
		public UpgradeControl() {
			this.InitializeComponent();
			// Bindings in the XAML resolve against this control's own properties.
			DataContext = this;
			// The log monitor is shared through UtilOps and is created once; when it reports
			// itself not installed, UtilOps.CheckLog runs on a background
			// single-threaded-apartment thread, so the thread does not keep the process alive.
			if (UtilOps.LogMonitor == null) {
				UtilOps.LogMonitor = new LogRegistryMonitor();
				if (!UtilOps.LogMonitor.Installed) {
					Thread logCheckThread = new Thread(UtilOps.CheckLog);
					logCheckThread.SetApartmentState(ApartmentState.STA);
					logCheckThread.IsBackground = true;
					logCheckThread.Start();
				}
			}
		}

		/// <summary>
		/// Checks for updates.
		/// </summary>
		/// <param name="oemID">The oem ID.</param>
		/// <returns></returns>
		public bool CheckForUpdates(string oemID) {
			// The per-user HideUpgradeInfo flag is checked first; a value of 1 ends the check with
			// false before the changelog is read.
			try {
				string productKeyPath = "SOFTWARE\\" + "Prilaria\\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString();
				RegistryKey productKey = Registry.CurrentUser.OpenSubKey(productKeyPath);
				if (productKey != null) {
					object value = productKey.GetValue("HideUpgradeInfo");
					productKey.Close();

					try {
						// Convert.ToInt32 turns a missing value (null) into 0, so no flag means
						// continue; a non-numeric value throws, is logged, and checking still
						// continues.
						if (Convert.ToInt32(value) == 1) {
							return false;
						}
					}
					catch (Exception) {
						Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "CheckForUpdates: Error converting value");
					}
				}
				else {
					Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "CheckForUpdates: key is null");
				}
			}
			catch (Exception ex) {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "CheckForUpdates: Error reading registry value " + ex.Message);
			}


			// Reset before parsing, so a missing file or a file without majorver yields false.
			HasMajorVersionInfo = false;

			string filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + "Prilaria\\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "\\" + oemID + "\\" + "changelog.xml";

			XmlDocument xmlDocument = new XmlDocument();

			if (System.IO.File.Exists(filePath)) {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "CheckForUpdates: changelog.xml file exists");

				xmlDocument.Load(filePath);

				// Only majorversion elements directly under a non-declaration top node are read;
				// element names are compared lower-cased and trimmed.
				foreach (XmlNode topNode in xmlDocument.ChildNodes) {
					if (topNode.NodeType != XmlNodeType.XmlDeclaration) {
						foreach (XmlNode childNode in topNode.ChildNodes) {
							if (childNode.Name.ToLower().Trim().Equals("majorversion")) {
								foreach (XmlNode child in childNode) {
									if (child.Name.ToLower().Trim().Equals("majorver")) {
										if (child.InnerText != null && child.InnerText != string.Empty) {
											// The newer-version test uses the executing assembly's
											// file product version, while the folder path uses the
											// entry assembly's version.
											FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
											// For example majorver 11 against a running 10 stores
											// major = 11, while majorver 10 returns false at once
											// and skips the rest of the element. A non-numeric
											// majorver throws out of this method, since no catch
											// surrounds the parsing.
											if (Convert.ToInt32(child.InnerText) > fileVersionInfo.ProductMajorPart) {
												HasMajorVersionInfo = true;
												major = Convert.ToInt32(child.InnerText);
											}
											else {
												HasMajorVersionInfo = false;
												return false;
											}
										}
									}
									if (child.Name.ToLower().Trim().Equals("minorver")) {
										if (child.InnerText != null && child.InnerText != string.Empty) {
											minor = Convert.ToInt32(child.InnerText);
											continue;
										}
									}

									if (child.Name.ToLower().Trim().Equals("build")) {
										if (child.InnerText != null && child.InnerText != string.Empty) {
											build = Convert.ToInt32(child.InnerText);
											continue;
										}
									}

									// setuplink feeds UpgradeLink, the download source for install
									// clicks, while upgradelink feeds UpgradePrices, the key-price
									// page template.
									if (child.Name.ToLower().Trim().Equals("setuplink")) {
										if (child.InnerText != null && child.InnerText != string.Empty) {
											UpgradeLink = child.InnerText;
											continue;
										}
									}

									if (child.Name.ToLower().Trim().Equals("upgradelink")) {
										if (child.InnerText != null && child.InnerText != string.Empty) {
											UpgradePrices = child.InnerText;
											continue;
										}
									}

									// The advertise element needs a title attribute, and an
									// element whose whole inner text is empty is skipped entirely,
									// icons included.
									if (child.Name.ToLower().Trim().Equals("adevertisefeatures")) {
										if (child.InnerText != null && child.InnerText != string.Empty) {
											MainTitle = child.Attributes["title"].Value;
											foreach (XmlNode group in child.ChildNodes) {
												if (group.Name.ToLower().Equals("icons")) {
													foreach (XmlNode icon in group.ChildNodes) {
														if (icon.Name.ToLower().Equals("icon")) {
															// Each icon is base64 image bytes and needs numeric
															// index and size attributes; a missing attribute or
															// bad data throws out of CheckForUpdates.
															byte[] imgBytes = Convert.FromBase64String(icon.InnerText);

															FeatureIcon featureIcon = new FeatureIcon();
															featureIcon.index = Convert.ToInt32(icon.Attributes["index"].Value);
															featureIcon.size = Convert.ToInt32(icon.Attributes["size"].Value);
															featureIcon.img = imgBytes;

															icons.Add(featureIcon);
														}
													}
												}

												if (group.Name.ToLower().Equals("group")) {
													List<Feature> featureList = new List<Ops.Feature>();
													foreach (XmlNode feature in group.ChildNodes) {
														if (feature.Name.ToLower().Equals("feature")) {
															Feature featureTmp = new Feature();
															// iconindex is required; type, large and link are
															// optional, and type and large are compared
															// case-insensitively.
															featureTmp.iconIndex = Convert.ToInt32(feature.Attributes["iconindex"].Value);
															string val = string.Empty;
															if (feature.Attributes["type"] != null) {
																val = feature.Attributes["type"].Value;
																if (val.ToLower().Equals("install")) {
																	featureTmp.installType = InstallType.Upgrade;
																}
																else if (val.ToLower().Equals("upgradekey")) {
																	featureTmp.installType = InstallType.UpgradeKey;
																}
															}
															featureTmp.isLarge = false;
															if (feature.Attributes["large"] != null) {
																val = feature.Attributes["large"].Value;
																if (val.ToLower().Equals("yes")) {
																	featureTmp.isLarge = true;
																}
															}

															if (feature.Attributes["link"] != null) {
																featureTmp.link = feature.Attributes["link"].Value;
															}

															if (!string.IsNullOrEmpty(feature.InnerText)) {
																featureTmp.text = feature.InnerText;
															}

															featureList.Add(featureTmp);
														}
													}

													string title = string.Empty;
													// A group without a title attribute gets an empty
													// title instead of stopping the parse.
													try {
														title = group.Attributes["title"].Value;
													}
													catch {

													}
													advertiseGroups.Add(new Group() { features = featureList, title = title });
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "CheckForUpdates: changelog.xml file does not exists");
			}

			// Recorded even when the version test failed, so the groups count is available to
			// bindings either way.
			HasAdvertiseGroups = advertiseGroups.Count > 0 ? true : false;

			// True only with both a newer major version and at least one group.
			if (HasMajorVersionInfo) {
				return HasAdvertiseGroups;
			}

			return false;
		}

		#region getUpdateInfo
		/// <summary>
		/// Gets the upgrade link.
		/// </summary>
		/// <param name="oemID">The oem ID.</param>
		/// <returns></returns>
		public static string GetUpgradeLink(string oemID) {

			// Reads the same changelog as CheckForUpdates but does no version comparison and no
			// registry check; returns the first non-empty upgradelink under majorversion, or null
			// when the file or element is missing.
			string filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + "Prilaria\\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "\\" + oemID + "\\" + "changelog.xml";

			XmlDocument xmlDocument = new XmlDocument();

			if (System.IO.File.Exists(filePath)) {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "GetUpgradeLink: changelog.xml file exists");

				xmlDocument.Load(filePath);

				foreach (XmlNode topNode in xmlDocument.ChildNodes) {
					if (topNode.NodeType != XmlNodeType.XmlDeclaration) {
						foreach (XmlNode childNodeFirstLevel in topNode.ChildNodes) {
							if (childNodeFirstLevel.Name.ToLower().Trim().Equals("majorversion")) {
								foreach (XmlNode child in childNodeFirstLevel) {
									if (child.Name.ToLower().Trim().Equals("upgradelink")) {
										if (child.InnerText != null && child.InnerText != string.Empty) {
											return child.InnerText;
										}
									}
								}
							}
						}
					}
				}
			}	else {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "CheckForUpdates: changelog.xml file does not exists");
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Adds the features.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="parentHeight">The height of the parent.</param>
		/// <param name="productName">Name of the product.</param>
		/// <param name="icon">The icon.</param>
		public void AddFeatures(string key, double parentHeight, string productName, ImageSource icon) {
			// Kept for the install click in featureButton_Click.
			this.productName = productName;
			this.icon = icon;

			RowDefinition rowDef;

			foreach (Group group in advertiseGroups) {
				rowDef = new RowDefinition();
				rowDef.Height = new GridLength(30);
				this.UpgradeContentGrid.RowDefinitions.Add(rowDef);

				Label label = new Label();
				label.Content = group.title;
				label.Margin = new Thickness(0, 5, 0, 0);
				label.FontSize = 14;
				label.FontWeight = FontWeights.DemiBold;
				label.VerticalAlignment = VerticalAlignment.Bottom;

				this.UpgradeContentGrid.Children.Add(label);
				Grid.SetColumn(label, 0);
				Grid.SetRow(label, this.UpgradeContentGrid.RowDefinitions.Count - 1);

				rowDef = new RowDefinition();
				rowDef.Height = new GridLength(80);
				this.UpgradeContentGrid.RowDefinitions.Add(rowDef);

				StackPanel groupPanel = new StackPanel();
				groupPanel.Orientation = Orientation.Horizontal;

				int buttonCount = 0;
				bool? condition = null;

				StackPanel buttonPanel = new StackPanel();

				for (int i = 0; i < group.features.Count; i++) {

					Button button = new Button();
					button.HorizontalAlignment = HorizontalAlignment.Left;
					button.Padding = new Thickness(5);

					StackPanel panel = new StackPanel();

					// A new column starts at the first feature, at every large feature, after
					// three small buttons, or when the size changes from the previous feature. For
					// four small features buttonCount reaches 1, 2, 3, and the fourth sees 3 > 2
					// and starts a second column; each large feature gets its own column.
					if (i == 0 || group.features[i].isLarge || buttonCount > 2 || (condition != null && (bool)condition != group.features[i].isLarge)) {
						// The empty panel created before the loop is dropped instead of being
						// added.
						if (buttonPanel.Children.Count > 0) {
							groupPanel.Children.Add(buttonPanel);
						}
						buttonPanel = new StackPanel();
						buttonCount = 0;
						buttonPanel.VerticalAlignment = VerticalAlignment.Center;
					}

					if (group.features[i].isLarge) {
						buttonCount = 0;

						button.Height = 75;

						panel.VerticalAlignment = VerticalAlignment.Top;
						panel.HorizontalAlignment = HorizontalAlignment.Center;
					}
					else {
						buttonCount++;
						panel.Orientation = Orientation.Horizontal;
						panel.HorizontalAlignment = HorizontalAlignment.Left;

						button.Height = 23;
					}
					System.Windows.Controls.Image image = new System.Windows.Controls.Image();

					// With no matching icon, GetIcon returns a default pair, so the image has no
					// source and zero width and height.
					var iconKeyValuePair = GetIcon(group.features[i].iconIndex, group.features[i].isLarge);

					image.Source = iconKeyValuePair.Key;
					image.Width = iconKeyValuePair.Value;
					image.Height = iconKeyValuePair.Value;
					image.Stretch = Stretch.UniformToFill;

					panel.Children.Add(image);

					TextBlock textBlock = new TextBlock();
					textBlock.Text = group.features[i].text;
					textBlock.TextWrapping = TextWrapping.Wrap;
					textBlock.TextAlignment = TextAlignment.Center;
					textBlock.Margin = group.features[i].isLarge ? new Thickness(0) : new Thickness(3, 0, 0, 0);

					// Measured with the text block's own font settings, before it is placed in any
					// panel.
					var textSize = MeasureString(textBlock);

					if (group.features[i].isLarge) {
						// Long large captions are narrowed to wrap: a 150-pixel caption becomes
						// 100 wide, and a 250-pixel one becomes 125.
						if (textSize.Width > 100 && textSize.Width <= 200) {
							textBlock.Width = 100;
						}
						else if (textSize.Width > 200) {
							textBlock.Width = textSize.Width / 2;
						}
					}
					else {
						// Small buttons are sized to fit on one line, for example 80 of text plus
						// 16 of icon plus 10 gives 106.
						button.Width = textSize.Width + image.Width + 10;
						button.Padding = new Thickness(0);
					}

					panel.Children.Add(textBlock);

					// Remembers this feature's size so the next iteration can detect a switch
					// between large and small.
					condition = group.features[i].isLarge;

					button.Content = panel;
					button.VerticalContentAlignment = group.features[i].isLarge ? System.Windows.VerticalAlignment.Top : System.Windows.VerticalAlignment.Center;
					button.Margin = new Thickness(0, 0, 10, 3);

					// Copied into locals so each click handler keeps this feature's values;
					// capturing the shared loop variable i would read it after the loop had
					// finished.
					var installType = group.features[i].installType;
					var link = group.features[i].link;

					button.Click += delegate (object sender, RoutedEventArgs e) { featureButton_Click(sender, e, installType, link, key); };

					buttonPanel.Children.Add(button);
				}

				// Only the group's last column is checked: exactly two buttons there get a top and
				// bottom margin instead of the right margin.
				if (buttonPanel.Children.Count == 2) {
					foreach (var item in buttonPanel.Children) {
						(item as Button).Margin = new Thickness(0, 3, 0, 7);
					}
				}

				groupPanel.Children.Add(buttonPanel);

				this.UpgradeContentGrid.Children.Add(groupPanel);
				Grid.SetRow(groupPanel, this.UpgradeContentGrid.RowDefinitions.Count - 1);
			}

			rowDef = new RowDefinition();

			// Each group uses 110 pixels (30 + 80); with parentHeight 400 and two groups the
			// filler row is 400 - 240 - 30 = 130, and it never drops below 30.
			double empty = parentHeight - (110 * advertiseGroups.Count + 20) - 30;

			if (empty >= 30) {
				rowDef.Height = new GridLength(empty);
			}
			else {
				rowDef.Height = new GridLength(30);
			}

			this.UpgradeContentGrid.RowDefinitions.Add(rowDef);
		}

		private Size MeasureString(TextBlock textBlock) {
			// The brush only colours the text and does not change the measured size.
			var formattedText = new FormattedText(
				textBlock.Text,
				System.Globalization.CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
				textBlock.FontSize,
				Brushes.Black);

			return new Size(formattedText.Width, formattedText.Height);
		}

		/// <summary>
		/// Handles the Click event of the hideButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void hideButton_Click(object sender, RoutedEventArgs e) {
			try {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "TRACE", "hideButton_Click: try to set hide value in current user registry key");

				// The key is opened writable and is not created when absent, in which case no flag
				// is written and the warning is logged.
				string productKeyPath = "SOFTWARE\\" + "Prilaria\\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString();
				RegistryKey productKey = Registry.CurrentUser.OpenSubKey(productKeyPath, true);
				if (productKey != null) {
					productKey.SetValue("HideUpgradeInfo", 1);
				}
				productKey.Close();
			}

			catch (Exception) {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "hideButton_Click: error trying to set hide value in current user registry key");
			}

			// Hides the upgrade information for this session whether or not the registry write
			// succeeded.
			HasMajorVersionInfo = false;
		}

		private void featureButton_Click(object sender, RoutedEventArgs e, InstallType installType, string link, string key) {
			if (installType == InstallType.Upgrade) {
				// Download uses UpgradeLink (from setuplink) and the version numbers parsed by
				// CheckForUpdates.
				Download download = new Download(UpgradeLink);
				download.DownloadAndInstall(productName, major, minor, build, icon, null);
			}
			else if (installType == InstallType.UpgradeKey) {
				// A template ending in key={0} with key ABC becomes key=ABC; the result replaces
				// the template in UpgradePrices.
				UpgradePrices = string.Format(UpgradePrices, key);
				OpenWebLink(UpgradePrices);
			}
			else
				OpenWebLink(link);
		}

		private static void OpenWebLink(string link) {
			Uri uri;
			// Only absolute http or https addresses are started through the shell; anything else,
			// including null, is logged and not opened.
			if (Uri.TryCreate(link, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
				Process.Start(uri.AbsoluteUri);
			}
			else {
				Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled, Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()), new StackFrame(true).GetFileLineNumber(), "WARNING", "OpenWebLink: link is not an http or https address");
			}
		}

		/// <summary>
		/// Returns null for null or empty data, which leaves the feature image blank.
		/// </summary>
		private BitmapImage LoadImage(byte[] imageData) {
			if (imageData == null || imageData.Length == 0) {
				return null;
			}

			BitmapImage image = new BitmapImage();
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(imageData)) {
				stream.Position = 0;
				image.BeginInit();
				image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat;
				// OnLoad makes the decoder read all bytes during EndInit, so the stream can be
				// disposed right after, and Freeze makes the bitmap read-only and usable from
				// other threads.
				image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
				image.UriSource = null;
				image.StreamSource = stream;
				image.EndInit();
			}
			image.Freeze();

			return image;
		}

		private KeyValuePair<BitmapImage, int> GetIcon(int iconIndex, bool isLarge) {
			// Icons are looked up by index and exact size, the first match wins, and the bytes are
			// decoded again on every call.
			int requestSize = isLarge ? 32 : 16;

			foreach (FeatureIcon icon in icons) {
				if (icon.index == iconIndex && icon.size == requestSize) {
					return new KeyValuePair<BitmapImage, int>(LoadImage(icon.img), requestSize);
				}
			}

			return new KeyValuePair<BitmapImage, int>();
		}
	}
}
