/*
 * A phone number input control that pairs a country code selector with a digit-only number box,
 * and reads the two back as one string. Preview handlers filter keys and typed text, and the Paste
 * command is bound to a handler that marks it handled, so pasted text never reaches the box.
 * Setting DataContext to the control lets bindings in its markup use its own properties, such as
 * CountryCodes.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeldaNia
{
    /// <summary>
    /// Interaction logic for PhoneNumberTextBox.xaml
    /// </summary>
    public partial class PhoneNumberTextBox : UserControl
    {
        private string[] countryCodes = new string[] { "+1" };

        public string Text
        {
            get
            {
                // If no code is selected, the cast gives null and the result is only the digits.
                return (string)CountryCodeSelector.SelectedItem + PhoneNumberText.Text;
            }
            set
            {
                string temp = value;
                // Only the first "+1" is removed, so "+15551234567" becomes "5551234567"; other
                // prefixes stay in the text.
                int index = temp.IndexOf("+1");
                if (index != -1)
                {
                    temp = temp.Remove(index, 2);
                }
                PhoneNumberText.Text = temp;
            }
        }

        public string[] CountryCodes
        {
            get => countryCodes;
            set
            {
                countryCodes = value;
            }
        }

        public PhoneNumberTextBox()
        {
            InitializeComponent();
            PhoneNumberText.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, CancelExecuted));
            this.DataContext = this;
        }

        private void CancelExecuted(object obj, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        public void NumberPreviewKeyDown(object obj, KeyEventArgs e)
        {
            if(e.Key == Key.Space || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                e.Handled = true;
            }
        }

        public void NumberPreviewTextInput(object obj, TextCompositionEventArgs e)
        {
            Regex reg = new Regex("[^0-9]+");
            bool reject = reg.IsMatch(e.Text);
            // The length is checked before the new text is inserted, so the tenth digit is
            // accepted and the eleventh is rejected.
            if (PhoneNumberText.Text.Length >= 10)
            {
                reject = true;
            }
            e.Handled = reject;
        }
    }
}
