/*
 * Loads one group by GroupID. An unknown id gives a new M_Group with an empty GroupName.
 */
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_Group
    {
        public M_Group GetByID(int groupId)
        {
            return SqlHelper.Model<M_Group>("SELECT * FROM ZL_Group WHERE GroupID=@0", groupId);
        }
    }
}
