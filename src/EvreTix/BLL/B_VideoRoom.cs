/*
 * Reads video rooms, either all rows as a table or one by id into M_VideoRoom. A missing id gives
 * an empty model.
 */
using System.Data;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_VideoRoom
    {
        public DataTable Select_All()
        {
            return SqlHelper.Table("SELECT * FROM ZL_VideoRoom");
        }

        public M_VideoRoom GetSelect(int id)
        {
            return SqlHelper.Model<M_VideoRoom>("SELECT * FROM ZL_VideoRoom WHERE id=@0", id);
        }
    }
}
