/*
 * Gives view models one NotifyPropertyChanged helper. Called with no argument from a property
 * setter, it raises PropertyChanged with that setter's name through CallerMemberName, and it does
 * nothing when no one has subscribed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalriTra.Cockpit.WPF.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for the view models' bindings.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
