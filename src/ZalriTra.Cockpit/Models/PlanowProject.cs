/*
 * Data shapes for a PLANOW project: its id and name, its version permissions, and the plan sets it
 * holds, each with its own permission flags and project reference.
 */
using Serilog;
using System.Collections.Generic;

namespace ZalriTra.Cockpit.Models
{
    public class PlanowProject
    {
        public int Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public VersionInfo VersionInfo { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add plan sets without a null check.
        /// </summary>
        public List<PlanowPlanSet> PlanSets { get; set; } = new List<PlanowPlanSet>();
    }

    public class VersionInfo
    {
        public int? VersionId { get; set; }
        public bool Editable { get; set; }
        public bool Viewable { get; set; }
    }

    public class PlanowPlanSet
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Editable { get; set; }
        public bool Viewable { get; set; }
        public PlanowProject Project { get; set; }
    }
}
