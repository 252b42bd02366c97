/*
 * Schedule template record with name, version and remarks, read from the template listing.
 */
namespace ZalriTra.Pregare.Models
{
    public class ScheduleTemplate
    {
        public int id { get; set; }
        public string name { get; set; }
        public string version { get; set; }
        public string remarks { get; set; }
    }
}
