/*
 * A dialog for registering or removing a service, delegating to a ServiceInfoViewModel built from
 * the repository service and the given ServiceInfo. It closes with true after a successful
 * registration or a confirmed removal, and with false on cancel.
 */
using ZalriTra.Cockpit.Services;
using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.WPF.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace ZalriTra.Cockpit.WPF
{
    public partial class ServerInfoDialog : Window
    {
        public ServiceInfoViewModel ViewModel { get; }

        public ServerInfoDialog(IServerRepositoryService serverRepositoryService, ServiceInfo serviceAuthInfo)
        {
            InitializeComponent();
            ViewModel = new ServiceInfoViewModel(serverRepositoryService, serviceAuthInfo);
            DataContext = ViewModel;
        }

        private async void Button1_Click(object sender,
                RoutedEventArgs e)
        {
            try
            {
                Cursor = Cursors.Wait;
                Button1.IsEnabled = false;
                // While validation is awaited the button is disabled and a wait cursor is shown.
                // The finally block restores both, even if validation throws.
                if (await ViewModel.IsValid())
                {
                    ViewModel.Register();
                    DialogResult = true;
                }
            }
            finally
            {
                Button1.IsEnabled = true;
                Cursor = null;
            }
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open unless RemoveService returns Yes.
            if (ViewModel.RemoveService() == MessageBoxResult.Yes)
            {
                DialogResult = true;
            }
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
