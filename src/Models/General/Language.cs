/*
 * Pairs two strings, Name and Av, with no table mapping or checks.
 */
namespace DrameVia.Models.General
{
    public class Language
    {
        public string Name { get; set; }
        public string Av { get; set; }
    }
}
