/*
 * Stores the list of configured servers in the settings file through SettingsService. Each
 * operation loads the full settings from disk, changes the list and writes all the settings back.
 * No list is cached between calls, and entries are matched by their Id string.
 */
using System.Collections.Generic;
using YamlDotNet.RepresentationModel;
using ZalriTra.Cockpit.Models;
using Serilog;
using System;

namespace ZalriTra.Cockpit.Services
{
    public class ServerRepositoryService : IServerRepositoryService
    {
        SettingsService SettingsService { get; }

        public ServerRepositoryService()
        {
            this.SettingsService = new SettingsService();
        }

        public List<ServiceInfo> LoadServices()
        {
            var settings = this.SettingsService.LoadSettings();
            return settings.Services;
        }

        public void SaveServices(List<ServiceInfo> services)
        {
            // Loads first so that other settings already in the file are written back along with
            // the new list.
            var settings = this.SettingsService.LoadSettings();
            settings.Services = services;
            this.SettingsService.SaveSettings(settings);
        }

        /// <summary>
        /// A fresh GUID overwrites any Id the caller set, so adding the same object twice stores
        /// two entries.
        /// </summary>
        public void AddService(ServiceInfo service)
        {
            var services = LoadServices();
            service.Id = System.Guid.NewGuid().ToString();
            services.Add(service);
            SaveServices(services);
        }

        /// <summary>
        /// Copies every stored field except Id from replacement into each entry whose Id equals
        /// service.Id; if none matches, the list is saved unchanged.
        /// </summary>
        public void UpdateService(ServiceInfo service, ServiceInfo replacement)
        {
            var services = LoadServices();
            foreach (var s in services)
            {
                if (s.Id == service.Id)
                {
                    s.ServiceName = replacement.ServiceName;
                    s.ServiceURL = replacement.ServiceURL;
                    s.UserId = replacement.UserId;
                    // Goes through the Password property, so the value is decoded from replacement
                    // and then encoded again into EncodedPassword.
                    s.Password = replacement.Password;
                    s.ServerType = replacement.ServerType;
                    s.DisplaySetId = replacement.DisplaySetId;
                    s.MultiProjectDisplaySetId = replacement.MultiProjectDisplaySetId;
                }
            }
            SaveServices(services);
        }

        /// <summary>
        /// Same copy as the two-argument overload, taking the new values from the passed object
        /// itself.
        /// </summary>
        public void UpdateService(ServiceInfo service)
        {
            var services = LoadServices();
            foreach (var s in services)
            {
                if (s.Id == service.Id)
                {
                    s.ServiceName = service.ServiceName;
                    s.ServiceURL = service.ServiceURL;
                    s.UserId = service.UserId;
                    s.Password = service.Password;
                    s.ServerType = service.ServerType;
                    s.DisplaySetId = service.DisplaySetId;
                    s.MultiProjectDisplaySetId = service.MultiProjectDisplaySetId;
                }
            }
            SaveServices(services);
        }

        public void RemoveService(ServiceInfo service)
        {
            var services = LoadServices();
            foreach (var s in services)
            {
                if (s.Id == service.Id)
                {
                    // The break is needed because removing from a List inside its own foreach
                    // would make the next loop step throw; only the first match is removed.
                    services.Remove(s);
                    break;
                }
            }
            SaveServices(services);
        }
    }
}
