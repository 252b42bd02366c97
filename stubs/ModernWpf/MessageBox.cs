// Stand-in for the ModernWpfUI package, which is not served here: only the MessageBox.Show that
// CockpitViewModel calls, handing on to the plain WPF message box.
using System.Windows;

namespace ModernWpf
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
