/*
 * Display-set record that the client fills from the display-sets JSON response.
 */
namespace ZalriTra.Pregare.Models
{
    public class Displayset
    {
        public int id { get; set; }
        public string name { get; set; }
        public string name2 { get; set; }
        public string name3 { get; set; }
    }
}
