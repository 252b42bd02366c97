/*
 * Holds a Pregare multi-project's id, code and name, with strings starting empty.
 */
using Serilog;

namespace ZalriTra.Cockpit.Models
{
    public class PregareMultiProject
    {
        public int Id { get; set; }
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
