/*
 * Project record deserialized from JSON, including a checkedOut flag per project.
 */
namespace ZalriTra.Pregare.Models
{
    public class Project
    {
        public int id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public bool checkedOut { get; set; }
    }
}
