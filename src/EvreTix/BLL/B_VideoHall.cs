/*
 * Returns every ZL_VideoHall row with all columns, in no stated order.
 */
using System.Data;
using EvreTix.Common;

namespace EvreTix.BLL
{
    public class B_VideoHall
    {
        public DataTable Select_All()
        {
            return SqlHelper.Table("SELECT * FROM ZL_VideoHall");
        }
    }
}
