using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Extended entity data of LorreZo objects; reading is LorreZo.SMEED's
    /// </summary>
    public class SMEED
    {
        public static ResultBuffer GetXData(DBObject obj, string appName) => LorreZo.SMEED.SMGetXData(obj, appName);

        public static object ResultBufferGetValueAt(ResultBuffer rb, int index) => LorreZo.SMEED.SMResultBufferGetValueAt(rb, index);

        /// <summary>
        /// The first LorreZo application the object carries XData for, or ""
        /// </summary>
        public static string GetAppName(ObjectId objId)
        {
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                ResultBuffer rb = tr.GetObject(objId, OpenMode.ForRead, true).XData;
                tr.Commit();
                if (rb != null)
                    foreach (TypedValue tv in rb)
                        if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName && tv.Value.ToString().Contains("LorreZo"))
                            return tv.Value.ToString();
            }
            return "";
        }

        /// <summary>
        /// Removes the XData of each application named (the object is open for write)
        /// </summary>
        public static void EraseXData(DBObject obj, List<string> appNames)
        {
            foreach (string appName in appNames)
                if (GetXData(obj, appName) != null)
                    obj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
        }

        /// <summary>
        /// Replaces the object's XData of the application, registering the application first
        /// </summary>
        public static void SetXData(ObjectId objId, string appName, ResultBuffer rb)
        {
            LorreZo.SMEED.SMRegApp(appName);
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                tr.GetObject(objId, OpenMode.ForWrite).XData = rb;
                tr.Commit();
            }
        }
    }
}
