/*
 * Reads and edits ZL_VRoom rows. Select_Where and Delete_Where put their strings into the SQL text
 * as given, so each must be a valid SQL fragment. GetSelect and GetUpdate bind values and work by
 * ID.
 */
using System.Data;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    /// <summary>
    /// 房间在线用户（ZL_VRoom）；where 与 order 为调用者给出的SQL
    /// </summary>
    public class B_VRoom
    {
        public DataTable Select_Where(string where, string fields, string order)
        {
            // An empty order leaves out ORDER BY. where must not be empty, because WHERE is always
            // written.
            return SqlHelper.Table("SELECT " + fields + " FROM ZL_VRoom WHERE " + where + (string.IsNullOrEmpty(order) ? "" : " ORDER BY " + order));
        }

        public M_VRoom GetSelect(int id)
        {
            return SqlHelper.Model<M_VRoom>("SELECT * FROM ZL_VRoom WHERE ID=@0", id);
        }

        public void GetUpdate(M_VRoom model)
        {
            // Overwrites every column except ID from the model, so the model should be fully
            // loaded first, for example from GetSelect. An ID that doesn't exist updates nothing.
            SqlHelper.Execute("UPDATE ZL_VRoom SET UserID=@0, Rid=@1, IsOut=@2, Spack=@3, ActionTiem=@4 WHERE ID=@5", model.UserID, model.Rid, model.IsOut, model.Spack, model.ActionTiem, model.ID);
        }

        public void Delete_Where(string where)
        {
            SqlHelper.Execute("DELETE FROM ZL_VRoom WHERE " + where);
        }
    }
}
