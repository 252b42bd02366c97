/*
 * Holds a display set's numeric id and its name.
 */
using Serilog;

namespace ZalriTra.Cockpit.Models
{
    public class Displayset
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
