/*
 * User profile fields, all empty strings until a ZL_UserBase row fills them.
 */
namespace EvreTix.Model
{
    public class M_Uinfo
    {
        public string UserFace { get; set; } = "";
        public string UserSex { get; set; } = "";
        public string Province { get; set; } = "";
    }
}
