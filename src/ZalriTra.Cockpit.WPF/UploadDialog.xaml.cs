/*
 * A modal prompt that binds a message and editable Version and Notes fields to its own properties.
 * Each setter raises PropertyChanged so the bindings refresh. A constructor flag shows or
 * collapses the version area. The first button closes the window with true and Result Yes, the
 * second with false and Result Cancel.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ZalriTra.Cockpit.WPF
{
    public partial class UploadDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Result remains Cancel if the window closes without either button.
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


        private string message = "message";

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Version and Notes start as empty strings, not null.
        /// </summary>
        private string version = "";

        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                notes = value;
                NotifyPropertyChanged();
            }
        }
        private string notes = "";

        /// <summary>
        /// VersionVisible raises no change notice. It is set once in the constructor before
        /// DataContext, so the binding reads its final value.
        /// </summary>
        public Visibility VersionVisible { get; set; }

        public UploadDialog(string title, string message, bool withVersion)
        {
            InitializeComponent();
            Title = title;
            Message = message;       
            this.VersionVisible = withVersion ? Visibility.Visible : Visibility.Collapsed;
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
    }
}
