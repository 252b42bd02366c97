/*
 * A window bound to itself that shows the executing assembly's version, read from the assembly
 * name each time VersionText is read.
 */
using System.Reflection;
using System.Windows;


namespace ZalriTra.Cockpit.WPF
{
    /// <summary>
    /// Interaction logic for VersionInfoDialog.xaml
    /// </summary>
    public partial class VersionInfoDialog : Window
    {
        public string VersionText
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public VersionInfoDialog()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
