/*
 * Holds one Pregare schedule template's id, name, remarks and version, all taken as text except
 * the id.
 */
using Serilog;
using System;

namespace ZalriTra.Cockpit.Models
{
    public class PregareScheduleTemplate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Remarks { get; set; }
        public string Version { get; set; }
    }
}
