/*
 * Site user row mapped from ZL_User by column name. IsNull starts true and SqlHelper sets it
 * false, which is how lookups signal a missing user. UserPwd holds the stored MD5 form.
 */
namespace EvreTix.Model
{
    public class M_UserInfo
    {
        public int UserID { get; set; }
        public string UserName { get; set; } = "";
        public string UserPwd { get; set; } = "";
        public string salt { get; set; } = "";
        public int Status { get; set; }
        public int GroupID { get; set; }
        public int UserExp { get; set; }
        public int UserPoint { get; set; }
        public double DummyPurse { get; set; }
        public bool IsNull { get; set; } = true;
    }
}
