/*
 * Video member row linked to a site user by UserID. GetInsert writes every field except ID, which
 * the database assigns. GradeEndTime is kept as text.
 */
namespace EvreTix.Model
{
    public class M_VideoUser
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int UserGrade { get; set; }
        public string UserNum { get; set; } = "";
        public int UserFall { get; set; }
        public int Status { get; set; }
        public int Score { get; set; }
        public string GradeEndTime { get; set; } = "";
        public int Experience { get; set; }
        public string LoginKey { get; set; } = "";
    }
}
