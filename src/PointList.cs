/*
 * Holds a points summary with its history; each PointsRecordVO records one change with its date,
 * amount, user, source type and change type.
 */
using System;
using System.Collections.Generic;

namespace BraroVel
{
    public class PointList
    {
        public double points { set; get; }
        public double subPoints { set; get; }
        public int person { set; get; }
        public List<PointsRecordVO> detail { set; get; }
    }

    public class PointsRecordVO
    {
        public String date { set; get; }
        public double points { set; get; }
        public string uid { set; get; }
        public string sourceType { set; get; }
        public string changeType { set; get; }
    }
}
