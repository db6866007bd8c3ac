/*
 * Group row holding only GroupName, which stays empty when no row is loaded.
 */
namespace EvreTix.Model
{
    public class M_Group
    {
        public string GroupName { get; set; } = "";
    }
}
