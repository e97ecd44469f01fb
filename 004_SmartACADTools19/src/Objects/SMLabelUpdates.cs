using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Coordinate labels (G-LABEL, G-LABEL-X), grid ticks (D-GTIC-X) and N/E difference labels (G-LABEL-NEX),
    /// rewritten from where the label now stands
    /// </summary>
    public class SMCoordinate
    {
        /// <summary>
        /// Northing and easting of the label's insertion point
        /// </summary>
        public static void UpdCoor(ObjectId objId)
        {
            UpdLbl(objId, "LorreZo_CoordinateLabel", (pos, rb) => pos);
        }

        /// <summary>
        /// Northing and easting from the base point the label keeps (XData item 1) to its insertion point
        /// </summary>
        public static void UpdNED(ObjectId objId)
        {
            UpdLbl(objId, "LorreZo_LabelNEDifference", (pos, rb) => new Point3d(pos.X - ((Point3d)SMEED.ResultBufferGetValueAt(rb, 1)).X, pos.Y - ((Point3d)SMEED.ResultBufferGetValueAt(rb, 1)).Y, 0));
        }

        /// <summary>
        /// The grid line's value: the northing, or the easting when the label's XData item 1 is "E"
        /// </summary>
        public static void UpdGrid(ObjectId objId)
        {
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                BlockReference bRef = (BlockReference)tr.GetObject(objId, OpenMode.ForWrite);
                ResultBuffer rb = SMEED.GetXData(bRef, "LorreZo_GridLabel");
                DBText att = SMBlocks.GetBlkAtt(bRef, 1);
                if (rb != null && att != null)
                    att.TextString = SMString.DoNum("E" == (SMEED.ResultBufferGetValueAt(rb, 1) as string) ? bRef.Position.X : bRef.Position.Y, SMSetup.GetCoordinatePrecision());
                tr.Commit();
            }
            if (SMMasking.UnMask(objId))
                SMMasking.Mask(objId, false);
        }

        private static void UpdLbl(ObjectId objId, string appName, System.Func<Point3d, ResultBuffer, Point3d> value)
        {
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                BlockReference bRef = (BlockReference)tr.GetObject(objId, OpenMode.ForWrite);
                ResultBuffer rb = SMEED.GetXData(bRef, appName);
                if (rb != null)
                {
                    int prc = SMSetup.GetCoordinatePrecision();
                    Point3d ne = value(bRef.Position, rb);
                    SMElevation.UpBlkAtt(bRef, new List<string> { "N " + SMString.DoNum(ne.Y, prc), "E " + SMString.DoNum(ne.X, prc), "", "", "", "" });
                    SMObjects.smChgSize(bRef);
                }
                tr.Commit();
            }
            if (SMMasking.UnMask(objId))
                SMMasking.Mask(objId, false);
        }
    }

    /// <summary>
    /// Cross-section labels (D-SEC): the station of the section along the polyline the label keeps (XData item 1, a handle)
    /// </summary>
    public class SMXSec
    {
        public static void smUpdXSec(ObjectId objId)
        {
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                BlockReference bRef = (BlockReference)tr.GetObject(objId, OpenMode.ForWrite);
                ResultBuffer rb = SMEED.GetXData(bRef, "LorreZo_CrossSectionLabel");
                ObjectId crvId = SMTools.HandleToObjectId((string)SMEED.ResultBufferGetValueAt(rb, 1));
                DBText att = SMBlocks.GetBlkAtt(bRef, 1);
                if (crvId.IsNull || att == null)
                    EditorUtils.Write("\nOriginal polyline not found in current drawing. ");
                else
                {
                    Curve crv = (Curve)tr.GetObject(crvId, OpenMode.ForRead);
                    double sta = crv.GetDistAtPoint(crv.GetClosestPointTo(bRef.Position, new Vector3d(0, 0, 1), false));
                    att.TextString = SMString.DoSta(sta, 2, SMSetup.GetStationDelimiterPosition());
                }
                tr.Commit();
            }
        }
    }

    /// <summary>
    /// Arc dimensions: the text shows the length of the arc the dimension keeps (XData item 1, a handle)
    /// </summary>
    public class SMDim
    {
        public static void smUpdArcD(ObjectId objId)
        {
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                Dimension dim = (Dimension)tr.GetObject(objId, OpenMode.ForWrite);
                ObjectId arcId = SMTools.HandleToObjectId((string)SMEED.ResultBufferGetValueAt(SMEED.GetXData(dim, "LorreZo_ArcDimension"), 1));
                if (!arcId.IsNull)
                {
                    Curve arc = (Curve)tr.GetObject(arcId, OpenMode.ForRead);
                    dim.DimensionText = SMString.RToS(arc.GetDistanceAtParameter(arc.EndParam), 0, dim.Dimdec);
                }
                tr.Commit();
            }
        }
    }
}
