/*
 * Holds a Pregare project's id, code and name, with strings starting empty.
 */
namespace ZalriTra.Cockpit.Models
{
    public class PregareProject
    {
        public int Id { get; set; }
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
