/*
 * Node row holding only NodeDir, which defaults to an empty string.
 */
namespace EvreTix.Model
{
    public class M_Node
    {
        public string NodeDir { get; set; } = "";
    }
}
