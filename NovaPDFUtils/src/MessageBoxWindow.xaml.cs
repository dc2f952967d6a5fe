using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace NovaPDFUtils.NovaCustomControls
{
    /// <summary>
    /// The suite's message box: a caption, a text, an optional input box and a set of buttons.
    /// The two constructor values are read together, since callers put the icon or the buttons in
    /// either: the buttons come from BoxType (OK, OKCancel, YesNo, SaveDiscardCancel) or else from
    /// MessageType (OK, YesNo, YesNoCancel), OK when neither names any; the icon comes from
    /// MessageType (Question, Error, Info, Warning) or else from BoxType (WarningBox, Error).
    /// Result is the button pressed (Save gives OK; closing the window gives Cancel); ShowDialog gives true for OK and Yes only.
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public enum MessageType
        {
            Confirmation,
            Error,
            Info,
            OK,
            Question,
            Warning,
            YesNo,
            YesNoCancel,
            ERROR = Error,
            Information = Info
        }

        public enum BoxType
        {
            OK,
            OKCancel,
            YesNo,
            SaveDiscardCancel,
            WarningBox,
            Error,
            Ok = OK,
            OkOnly = OK,
            None = OK,
            NoButton = OK,
            Yes_No = YesNo,
            Left = YesNo
        }

        public enum ActualResult
        {
            Cancel,
            OK,
            Yes,
            No,
            Discard,
            YES = Yes,
            NO = No
        }

        public MessageBoxWindow(MessageType messageType, BoxType boxType)
        {
            InitializeComponent();
            Result = ActualResult.Cancel;

            string buttons = boxType == BoxType.OKCancel ? "OKCancel" : boxType == BoxType.YesNo ? "YesNo" : boxType == BoxType.SaveDiscardCancel ? "SaveDiscardCancel"
                : messageType == MessageType.YesNo ? "YesNo" : messageType == MessageType.YesNoCancel ? "YesNoCancel" : "OK";
            OKButton.Visibility = (buttons == "OK" || buttons == "OKCancel") ? Visibility.Visible : Visibility.Collapsed;
            YesButton.Visibility = NoButton.Visibility = buttons.StartsWith("YesNo") ? Visibility.Visible : Visibility.Collapsed;
            SaveButton.Visibility = DiscardButton.Visibility = buttons == "SaveDiscardCancel" ? Visibility.Visible : Visibility.Collapsed;
            CancelButton.Visibility = buttons.EndsWith("Cancel") ? Visibility.Visible : Visibility.Collapsed;
            (buttons == "OK" || buttons == "OKCancel" ? OKButton : buttons == "SaveDiscardCancel" ? SaveButton : YesButton).IsDefault = true;

            Icon icon = null;
            switch (messageType)
            {
                case MessageType.Confirmation:
                case MessageType.Question:
                    icon = SystemIcons.Question;
                    break;
                case MessageType.Error:
                    icon = SystemIcons.Error;
                    break;
                case MessageType.Info:
                    icon = SystemIcons.Information;
                    break;
                case MessageType.Warning:
                    icon = SystemIcons.Warning;
                    break;
                default:
                    icon = boxType == BoxType.WarningBox ? SystemIcons.Warning : boxType == BoxType.Error ? SystemIcons.Error : null;
                    break;
            }
            if (icon != null)
            {
                IconImage.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            else
            {
                IconImage.Visibility = Visibility.Collapsed;
            }
        }

        public string MessageCaption
        {
            get { return Title; }
            set { Title = value; }
        }

        public string MessageText
        {
            get { return MessageTextBlock.Text; }
            set { MessageTextBlock.Text = value; }
        }

        /// <summary>The text typed in the input box, when the box was closed with OK, Save or Yes; else "".</summary>
        public string Input
        {
            get { return (Result == ActualResult.OK || Result == ActualResult.Yes) ? InputTextBox.Text : string.Empty; }
        }

        public ActualResult Result { get; private set; }

        public void SetInputTextBoxVisibility(Visibility visibility)
        {
            InputTextBox.Visibility = visibility;
            if (visibility == Visibility.Visible)
            {
                Loaded += (s, e) => InputTextBox.Focus();
            }
        }

        public void SetNoButtonVisibility(Visibility visibility)
        {
            NoButton.Visibility = visibility;
        }

        public void SetYesButtonContent(object content)
        {
            YesButton.Content = content;
        }

        private void Finish(ActualResult result)
        {
            Result = result;
            try
            {
                DialogResult = result == ActualResult.OK || result == ActualResult.Yes;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(ActualResult.OK);
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(ActualResult.Yes);
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(ActualResult.No);
        }

        private void DiscardButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(ActualResult.Discard);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Finish(ActualResult.Cancel);
        }
    }
}
