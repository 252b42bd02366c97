/*
 * A window used in place of the standard message box. Its message and up to three button captions
 * are bound through INotifyPropertyChanged, and each button is hidden when its caption is null or
 * empty. Every button click sets both Result and DialogResult, which closes the modal window. The
 * static Show maps the YesNo, OKCancel and OK choices onto this dialog with localized captions. It
 * turns ShowDialog's nullable result back into a MessageBoxResult and throws for any other choice.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using ZalriTra.Cockpit.WPF.Properties;

namespace ZalriTra.Cockpit.WPF
{
    public partial class MessageBoxDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Result stays Cancel when the window is closed without a button, since no click handler
        /// runs.
        /// </summary>
        public MessageBoxResult Result { get; set; } = MessageBoxResult.Cancel;

        public string Message { 
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
                this.NotifyPropertyChanged();
            }
        }

        public string Button1Text
        {
            get
            {
                return this.button1Text;
            }
            set
            {
                this.button1Text = value;
                this.NotifyPropertyChanged();
            }
        }

        public string Button2Text
        {
            get
            {
                return this.button2Text;
            }
            set
            {
                this.button2Text = value;
                this.NotifyPropertyChanged();
            }
        }

        public string Button3Text
        {
            get
            {
                return this.button3Text;
            }
            set
            {
                this.button3Text = value;
                this.NotifyPropertyChanged();
                // Button3Visible is derived from this caption, so its binding is also told to
                // re-read.
                this.NotifyPropertyChanged("Button3Visible");
            }
        }

        private string message = "message";
        private string button1Text = "OK";
        private string button2Text = "Cancel";
        private string button3Text = "button3";

        /// <summary>
        /// btnText2 and btnText3 default to null, which collapses those buttons. For example, Show
        /// with OK passes one caption and gets a single-button dialog.
        /// </summary>
        public MessageBoxDialog(string title, string message, string btnText1, string btnText2 = null, string btnText3 = null)
        {
            InitializeComponent();
            Title = title;
            Message = message;
            Button1Text = btnText1;
            Button2Text = btnText2;
            Button3Text = btnText3;
            // DataContext is assigned after all captions are set, so the first binding pass
            // already sees each button's final visibility.
            DataContext = this;
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Visibility Button1Visible
        {
            get
            {
                return !String.IsNullOrEmpty(Button1Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility Button2Visible
        {
            get
            {
                return !String.IsNullOrEmpty(Button2Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility Button3Visible
        {
            get
            {
                return !String.IsNullOrEmpty(Button3Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Buttons 1 and 3 both set DialogResult to true, so only Result tells Yes apart from No.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            DialogResult = true;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            DialogResult = false;
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            DialogResult = true;
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton buttons, MessageBoxImage ignored = MessageBoxImage.None)
        {
            if (buttons == MessageBoxButton.YesNo)
            {
                string textYes = ZalriTra.Cockpit.WPF.Properties.Resources.Yes;
                string textNo = ZalriTra.Cockpit.WPF.Properties.Resources.No;
                var messageBox = new MessageBoxDialog(caption, messageText, textYes, textNo);
                var result = messageBox.ShowDialog();
                // The No caption sits on button 2, whose click sets false. Any result other than
                // true, including closing the window, maps to No.
                return (result == true) ? MessageBoxResult.Yes : MessageBoxResult.No;
            }
            else if (buttons == MessageBoxButton.OKCancel)
            {
                string textOK = ZalriTra.Cockpit.WPF.Properties.Resources.OK;
                string textCancel = ZalriTra.Cockpit.WPF.Properties.Resources.Cancel;
                var messageBox = new MessageBoxDialog(caption, messageText, textOK, textCancel);
                var result = messageBox.ShowDialog();
                // As with YesNo, only button 1 gives true; Cancel or closing the window gives
                // Cancel.
                return (result == true) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            }
            else if (buttons == MessageBoxButton.OK)
            {
                string textOK = ZalriTra.Cockpit.WPF.Properties.Resources.OK;
                var messageBox = new MessageBoxDialog(caption, messageText, textOK);
                messageBox.ShowDialog();
                // The dialog's result is not read: the single-button form reports OK however it
                // closes.
                return MessageBoxResult.OK;
            }
            else
            {
                // YesNoCancel and any other value reach this branch.
                throw new NotImplementedException("unimplemented button combination");
            }
        }
    }
}
