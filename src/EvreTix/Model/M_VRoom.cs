/*
 * ZL_VRoom row. GetUpdate writes back every property except ID and matches the row by ID.
 */
using System;

namespace EvreTix.Model
{
    public class M_VRoom
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int Rid { get; set; }
        public int IsOut { get; set; }
        public int Spack { get; set; }
        public DateTime ActionTiem { get; set; }
    }
}
