/*
 * Multi-project entry with id, code and name, read from JSON listings.
 */
namespace ZalriTra.Pregare.Models
{
    public class MultiProject
    {
        public int id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
    }
}
