/*
 * Video house row with only ComapnyID, which is 0 when nothing is loaded.
 */
namespace EvreTix.Model
{
    public class M_VideoHouse
    {
        public int ComapnyID { get; set; }
    }
}
