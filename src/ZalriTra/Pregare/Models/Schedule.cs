/*
 * Schedule entry from a project's schedule list, with id and deleted flag.
 */
namespace ZalriTra.Pregare.Models
{
    public class Schedule
    {
        public int id { get; set; }
        public bool deleted { get; set; }
    }
}
