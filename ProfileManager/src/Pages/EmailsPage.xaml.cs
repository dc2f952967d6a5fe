using System.Windows;
using System.Windows.Controls;

namespace ProfileManager.Pages
{
	/// <summary>
	/// Interaction logic for EmailsPage.xaml
	/// </summary>
	public partial class EmailsPage : NovaWork
	{
		/// <summary>
		/// The SendEmailsPanel declared in the XAML is left empty here.
		/// </summary>
		public EmailsPage()
		{
			this.InitializeComponent();
		}

	}
}
