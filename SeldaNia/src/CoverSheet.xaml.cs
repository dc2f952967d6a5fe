using System.Windows;

namespace SeldaNia
{
    /// <summary>
    /// Takes the cover sheet's subject, comment and template. The send reads them from the static fields.
    /// </summary>
    public partial class CoverSheet : PlanetWindow
    {
        public static string comment;
        public static string subject;
        public static string coverTemplate;

        public CoverSheet()
        {
            InitializeComponent();
            subjectBox.Text = subject;
            commentBox.Text = comment;
            templateBox.Text = coverTemplate;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            subject = subjectBox.Text;
            comment = commentBox.Text;
            coverTemplate = templateBox.Text;
            Close();
        }
    }
}
