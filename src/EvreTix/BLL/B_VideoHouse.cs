/*
 * Loads one ZL_VideoHouse row by ID. An unknown id leaves ComapnyID at 0.
 */
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_VideoHouse
    {
        public M_VideoHouse GetSelect(int id)
        {
            return SqlHelper.Model<M_VideoHouse>("SELECT * FROM ZL_VideoHouse WHERE ID=@0", id);
        }
    }
}
