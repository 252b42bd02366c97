/*
 * Copies a ServiceInfo into editable properties, checks them and writes the result back through
 * the repository service. IsValid first asks for every missing field, then signs in against a
 * server client built from the current values. Register adds or updates depending on whether the
 * given entry has an Id, and RemoveService deletes it only after the user confirms. The given
 * entry is never modified: each write passes a new ServiceInfo built by NewServiceInfo. Register
 * runs no checks of its own.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.Services;
using ZalriTra.Cockpit.WPF.Properties;

namespace ZalriTra.Cockpit.WPF.ViewModels
{
    /// <summary>
    /// Fields of the server registration dialog: a new entry when the given service has no Id,
    /// otherwise the saved entry being edited, which changes only on Register.
    /// </summary>
    public class ServiceInfoViewModel : BaseViewModel
    {
        private readonly IServerRepositoryService serverRepositoryService;
        /// <summary>
        /// The entry as handed in. Its Id chooses between add and update, and its display-set ids
        /// are copied into every new ServiceInfo.
        /// </summary>
        private readonly ServiceInfo service;

        public ServiceInfoViewModel(IServerRepositoryService serverRepositoryService, ServiceInfo service)
        {
            this.serverRepositoryService = serverRepositoryService;
            this.service = service;
            ServiceName = service.ServiceName;
            ServiceURL = service.ServiceURL;
            // A new entry starts as Planow, the first choice of the dialog.
            ServerType = service.ServerType == ServerType.NONE ? ServerType.PLANOW : service.ServerType;
            UserId = service.UserId;
            Password = service.Password;
        }

        public string ServiceName { get; set; }

        public string ServiceURL { get; set; }

        public ServerType ServerType { get; set; }

        public string UserId { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Only a saved entry can be removed.
        /// </summary>
        public Visibility RemoveVisible => string.IsNullOrEmpty(service.Id) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// True when every field is filled and the server accepts the user id and password.
        /// </summary>
        public async Task<bool> IsValid()
        {
            // All messages are gathered so that one warning lists every missing field. Password
            // uses IsNullOrEmpty, so a password of only spaces, such as "  ", passes while the
            // other fields would not.
            var missing = new List<string>();
            if (string.IsNullOrWhiteSpace(ServiceName)) missing.Add(Resources.EnterServerName);
            if (string.IsNullOrWhiteSpace(ServiceURL)) missing.Add(Resources.EnterServerUrl);
            if (string.IsNullOrWhiteSpace(UserId)) missing.Add(Resources.EnterUserId);
            if (string.IsNullOrEmpty(Password)) missing.Add(Resources.EnterPassword);
            if (missing.Count > 0)
            {
                MessageBoxDialog.Show(string.Join("\n", missing), Resources.RequiredValuesAreMissing, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            try
            {
                // The sign-in test uses the edited values, not the saved entry, so a changed URL
                // or credentials is what gets tried.
                var candidate = NewServiceInfo();
                // Any type other than PREGARE, NONE included, is tested with PlanowService.
                IServerService server = ServerType == ServerType.PREGARE
                    ? new PregareService(candidate, null, null)
                    : new PlanowService(candidate, null, null);
                await server.Authenticate();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception counts as a failed sign-in, whether it comes from building the
                // client or from Authenticate. It is logged at Information level, and the user
                // sees only a generic message.
                Log.Information(ex, "Authentication failed");
                MessageBoxDialog.Show(Resources.ConfirmAuthenticationFailure, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        public void Register()
        {
            // A null or empty Id marks an entry that was never saved.
            if (string.IsNullOrEmpty(service.Id))
            {
                serverRepositoryService.AddService(NewServiceInfo());
                MessageBoxDialog.Show(
                    string.Format(Resources.ServiceRegistered, ServiceName),
                    Resources.ServiceRegisteredTitle, MessageBoxButton.OK, MessageBoxImage.None);
            }
            else
            {
                // The saved entry is passed together with its replacement so that the repository
                // can tell which one to swap.
                serverRepositoryService.UpdateService(service, NewServiceInfo());
                MessageBoxDialog.Show(
                    string.Format(Resources.ServiceUpdated, ServiceName),
                    Resources.ServiceUpdatedTitle, MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Asks first and removes the entry only on Yes; returns the answer.
        /// </summary>
        public MessageBoxResult RemoveService()
        {
            // The prompt and the notice use the saved name, so unsaved edits to ServiceName don't
            // show here.
            var result = MessageBoxDialog.Show(
                string.Format(Resources.ConfirmServiceRemoval, service.ServiceName),
                Resources.Confirmation, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                serverRepositoryService.RemoveService(service);
                MessageBoxDialog.Show(
                    string.Format(Resources.ServiceRemoved, service.ServiceName),
                    Resources.ServiceRemovedTitle, MessageBoxButton.OK, MessageBoxImage.None);
            }
            // The answer is returned so the caller can tell whether the entry was actually
            // removed.
            return result;
        }

        /// <summary>
        /// The dialog's values; the display sets chosen before are kept.
        /// </summary>
        private ServiceInfo NewServiceInfo() => new ServiceInfo
        {
            ServiceName = ServiceName,
            ServiceURL = ServiceURL,
            ServerType = ServerType,
            UserId = UserId,
            Password = Password,
            DisplaySetId = service.DisplaySetId,
            MultiProjectDisplaySetId = service.MultiProjectDisplaySetId,
        };
    }
}
