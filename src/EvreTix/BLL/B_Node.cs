/*
 * Loads one ZL_Node row by NodeID into M_Node. An unknown id gives an empty NodeDir.
 */
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_Node
    {
        public M_Node GetNodeXML(int nodeId)
        {
            return SqlHelper.Model<M_Node>("SELECT * FROM ZL_Node WHERE NodeID=@0", nodeId);
        }
    }
}
