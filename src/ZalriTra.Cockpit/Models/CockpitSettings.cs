/*
 * Root object of the settings JSON, holding the list of configured servers.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ZalriTra.Cockpit.Services;

namespace ZalriTra.Cockpit.Models
{
    public class CockpitSettings
    {
        public List<ServiceInfo> Services { get; set; }
    }
}
