/*
 * Contract for storing the configured servers: load or save the whole list, or add, update or
 * remove a single entry.
 */
using System.Collections.Generic;
using ZalriTra.Cockpit.Models;

namespace ZalriTra.Cockpit.Services
{
    public interface IServerRepositoryService
    {
        List<ServiceInfo> LoadServices();

        void SaveServices(List<ServiceInfo> services);

        void AddService(ServiceInfo service);

        void UpdateService(ServiceInfo service, ServiceInfo newService);

        void UpdateService(ServiceInfo services);

        void RemoveService(ServiceInfo service);
    }
}
