/*
 * Holds one settable Name string; the empty constructor leaves it null.
 */
namespace DrameVia.ViewModels
{
    public class Test
    {
        public string Name { get; set; }
        public Test()
        {
        }
    }
}
