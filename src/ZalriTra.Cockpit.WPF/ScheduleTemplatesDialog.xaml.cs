using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.WPF.Commands;
using ZalriTra.Cockpit.WPF.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace ZalriTra.Cockpit.WPF
{
    /// <summary>
    /// Interaction logic for ScheduleTemplatesDialog.xaml
    /// </summary>
    public partial class ScheduleTemplatesDialog : Window
    {
        /// <summary>
        /// Selected templates id
        /// </summary>
        public int SelectedTemplateId { get; set; }

        private ScheduleTemplatesViewModel ViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleTemplatesDialog(ScheduleTemplatesViewModel viewModel)
        {
            this.InitializeComponent();
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Window is shown
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Templates are fetched when the window loads, not in the constructor.
            ViewModel.FetchScheduleTemplates();
        }

        /// <summary>
        /// The command to be called when the user selects a scheduleTemplate
        /// </summary>
        public ICommand CreateScheduleCommand => new RelayCommand<PregareScheduleTemplate>(CreateScheduleCallback);

        /// <summary>
        /// Callback, to be called when the user selects a scheduleTemplate
        /// </summary>
        public void CreateScheduleCallback(PregareScheduleTemplate scheduleTemplate)
        {
            // A null template gives Id 0 and still closes the dialog with success, so callers
            // should read 0 as no template chosen.
            SelectedTemplateId = scheduleTemplate?.Id ?? 0;
            // Setting DialogResult closes the window and works only when it was opened with
            // ShowDialog.
            DialogResult = true;
        }
    }
}
