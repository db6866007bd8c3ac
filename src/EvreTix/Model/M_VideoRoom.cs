/*
 * Video room row, looked up through its lower-case id property.
 */
namespace EvreTix.Model
{
    public class M_VideoRoom
    {
        public int id { get; set; }
        public string RoomName { get; set; } = "";
        public string VideoServer { get; set; } = "";
    }
}
