/*
 * Describes one configured server: its address, login, server type and the display sets used when
 * listing projects and multi-projects. The object is read from and written to the settings JSON,
 * where the password appears only in its encoded form. The server type decides which list URL is
 * built.
 */
using Serilog;
using System;
using System.Text.Json.Serialization;
using ZalriTra.Cockpit.Services;

namespace ZalriTra.Cockpit.Models
{
    public class ServiceInfo
    {
        public string Id { get; set; } = string.Empty;
        public string ServiceName { get; set; } = string.Empty;
        public string ServiceURL { get; set; } = string.Empty;
        public string UserId { get; set; } = string.Empty;

        public string EncodedPassword { get; set; } = string.Empty;

        /// <summary>
        /// Left out of JSON so only EncodedPassword is stored; each read and each assignment goes
        /// through PasswordEncoder again.
        /// </summary>
        [JsonIgnore]
        public string Password
        {
            get => PasswordEncoder.Decode(EncodedPassword);
            set { EncodedPassword = PasswordEncoder.Encode(value); }
        }
        public ServerType ServerType { get; set; }

        [JsonIgnore]
        public bool IsPlanow => this.ServerType == ServerType.PLANOW;

        [JsonIgnore]
        public bool IsPregare => this.ServerType == ServerType.PREGARE;

        public int? DisplaySetId { get; set; }

        public int? MultiProjectDisplaySetId { get; set; }

        /// <summary>
        /// Appends a type-specific path to ServiceURL and throws for any other type.
        /// </summary>
        public string GetProjectListUrl()
        {
            if (IsPregare)
            {
                return ServiceURL + "/app/template/project%2CIndex.vm";
            }
            if (IsPlanow)
            {
                return ServiceURL + "/projectAction.action";
            }
            throw new Exception("Unknown Service type");
        }

        /// <summary>
        /// For PLANOW this gives the same address as GetProjectListUrl; only Pregare has a separate
        /// multi-project path.
        /// </summary>
        public string GetMultiProjectListUrl()
        {
            if (IsPregare)
            {
                return ServiceURL + "/app/template/multiproj%2CIndex.vm";
            }
            if (IsPlanow)
            {
                return ServiceURL + "/projectAction.action";
            }
            throw new Exception("Unknown Service type");
        }
    }

    [Obsolete]
    class OldServiceInfo
    {
        public string Id { get; set; } = string.Empty;
        public string ServiceName { get; set; } = string.Empty;
        public string ServiceURL { get; set; } = string.Empty;
        public string UserId { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;
        public ServerType ServerType { get; set; }

        public int? DisplaySetId { get; set; }

        public int? MultiProjectDisplaySetId { get; set; }
    }

    /// <summary>
    /// NONE is the value of an unset field, and both URL methods throw for it; e.g. a ServiceInfo
    /// created without setting ServerType fails in GetProjectListUrl.
    /// </summary>
    public enum ServerType
    {
        NONE = 0,
        PLANOW = 1,
        PREGARE = 2,
    }
}
