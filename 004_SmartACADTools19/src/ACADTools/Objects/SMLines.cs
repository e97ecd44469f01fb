/*
 * Creates AutoCAD drawing entities (lightweight and old-style 2D polylines, an ellipse, a line and
 * a point), adds them to the current drawing and returns the new ObjectId, or ObjectId.Null after
 * writing an error to the editor. Most builders pass the finished entity to
 * SMO.addEntityToCurrentDatabase, while smPLine2d opens the current space itself inside its own
 * transaction. smPlineAdd reads an existing polyline and replaces each arc segment with points
 * spaced 10 units apart. It then passes the vertex, bulge and width lists to the first smPLine
 * overload, so those lists must stay index-aligned with the points.
 */
using System;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGe = Autodesk.AutoCAD.Geometry;

using SMO = VellaVo.ACADTools.SMObjects;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Static entity builders with no shared state; each call makes and adds one entity.
    /// </summary>
    public class SMLines
    {
        /// <summary>
        /// Each point uses the bulge, start width and end width at the same index, so bList, sList
        /// and eList must each hold at least as many items as pts2dLst. A shorter list throws
        /// inside the loop, the exception is caught, and the method returns ObjectId.Null without
        /// adding the polyline.
        /// </summary>
        public static AcDb.ObjectId smPLine(AcGe.Point2dCollection pts2dLst, AcGe.DoubleCollection bList,
                                            AcGe.DoubleCollection sList, AcGe.DoubleCollection eList, double elevation, bool closed)
        {
            int indx = 0;
            double bVal = 0.0, sVal = 0.0, eVal = 0.0;
            AcDb.ObjectId plyId = AcDb.ObjectId.Null;
            AcDb.Polyline ply = new AcDb.Polyline();
            try
            {
                foreach (AcGe.Point2d pt2d in pts2dLst)
                {
                    bVal = bList[indx];
                    sVal = sList[indx];
                    eVal = eList[indx];
                    // Vertices are appended in order, so indx always equals the current vertex
                    // count and each call adds at the end.
                    ply.AddVertexAt(indx, pt2d, bVal, sVal, eVal);
                    indx++;
                }
                // Closed is only written when true, so otherwise the new polyline keeps its
                // default open state.
                if (closed)
                {
                    ply.Closed = closed;
                }
                // A lightweight polyline has one elevation for all vertices; the 2D points carry
                // none.
                ply.Elevation = elevation;
                plyId = SMO.addEntityToCurrentDatabase(ply);
            }
            catch (System.Exception)
            {
                EditorUtils.Write("\nError creating polyline. ");
            }
            return plyId;
        }
        /// <summary>
        /// Works like the list-driven overload, but every vertex gets zero bulge and zero widths,
        /// so all segments are straight.
        /// </summary>
        public static AcDb.ObjectId smPLine(AcGe.Point2dCollection pts2dLst, double elevation, bool closed)
        {
            int indx = 0;
            double bVal = 0.0, sVal = 0.0, eVal = 0.0;
            AcDb.ObjectId plyId = AcDb.ObjectId.Null;
            AcDb.Polyline ply = new AcDb.Polyline();
            try
            {
                foreach (AcGe.Point2d pt2d in pts2dLst)
                {
                    ply.AddVertexAt(indx, pt2d, bVal, sVal, eVal);
                    indx++;
                }
                if (closed)
                {
                    ply.Closed = closed;
                }
                ply.Elevation = elevation;
                plyId = SMO.addEntityToCurrentDatabase(ply);
            }
            catch (System.Exception)
            {
                EditorUtils.Write("\nError creating polyline. ");
            }
            return plyId;
        }
        /// <summary>
        /// Each 3D point is reduced to 2D before it becomes a vertex, so its own Z is dropped and
        /// the single elevation argument sets the height of the whole polyline.
        /// </summary>
        public static AcDb.ObjectId smPLine(AcGe.Point3dCollection pts3dLst, double elevation, bool closed)
        {
            int indx = 0;
            double bVal = 0.0, sVal = 0.0, eVal = 0.0;
            AcDb.ObjectId plyId = AcDb.ObjectId.Null;
            AcDb.Polyline ply = new AcDb.Polyline();
            try
            {
                AcGe.Plane ucsPlane = new AcGe.Plane();
                foreach (AcGe.Point3d pt3d in pts3dLst)
                {
                    AcGe.Point2d pt2d = new AcGe.Point2d();
                    // Conversion is against the default-constructed Plane created once before the
                    // loop.
                    pt2d = pt3d.Convert2d(ucsPlane);
                    bVal = 0.0;
                    sVal = 0.0;
                    eVal = 0.0;
                    ply.AddVertexAt(indx, pt2d, bVal, sVal, eVal);
                    indx++;
                }
                if (closed)
                {
                    ply.Closed = closed;
                }
                ply.Elevation = elevation;
                plyId = SMO.addEntityToCurrentDatabase(ply);
            }
            catch (System.Exception)
            {
                EditorUtils.Write("\nError creating polyline. ");
            }
            return plyId;
        }

        /// <summary>
        /// Builds an old-style Polyline2d whose type, constant start and end widths and per-vertex
        /// bulges come straight from the arguments. It appends the polyline to the current space of
        /// the working database and commits the transaction. If any step throws, Commit is never
        /// reached and ObjectId.Null is returned.
        /// </summary>
        public static AcDb.ObjectId smPLine2d(AcGe.Point3dCollection pts3dLst, double elev, bool closed,
                                              double sWidth, double eWidth, AcGe.DoubleCollection bList, AcDb.Poly2dType pType)
        {
            AcDb.ObjectId plyId = AcDb.ObjectId.Null;
            AcDb.Database db = AutoCADApplicationManager.WorkingDatabase;

            try
            {
                using (AcDb.Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    AcDb.Polyline2d ply = new AcDb.Polyline2d(pType, pts3dLst, elev, closed, sWidth, eWidth, bList);
                    AcDb.BlockTable bt;
                    AcDb.BlockTableRecord btr;
                    bt = (AcDb.BlockTable)tr.GetObject(db.BlockTableId, AcDb.OpenMode.ForRead);
                    btr = (AcDb.BlockTableRecord)tr.GetObject(db.CurrentSpaceId, AcDb.OpenMode.ForWrite);
                    btr.AppendEntity(ply);
                    tr.AddNewlyCreatedDBObject(ply, true);
                    // The ObjectId is read only after AppendEntity has given the entity its place
                    // in the database.
                    plyId = ply.ObjectId;
                    tr.Commit();
                }
            }
            catch (System.Exception)
            {
                EditorUtils.Write("\nError creating polyline. ");
            }
            return plyId;
        }

        /// <summary>
        /// Copies a lightweight polyline as straight segments. Every original vertex is kept, and
        /// each segment with a bulge gets extra points every 10 drawing units along its length, all
        /// with zero bulge and widths. The source is only read; the copy keeps its closed flag and
        /// elevation. If objId is not a lightweight polyline, or fewer than two points are
        /// collected, nothing is created and ObjectId.Null is returned.
        /// </summary>
        public static AcDb.ObjectId smPlineAdd(AcDb.ObjectId objId)
        {
            AcDb.Polyline srcPly = null;
            AcGe.Point2dCollection pts2dLst = new AcGe.Point2dCollection();
            AcGe.DoubleCollection bList = new AcGe.DoubleCollection();
            AcGe.DoubleCollection sList = new AcGe.DoubleCollection();
            AcGe.DoubleCollection eList = new AcGe.DoubleCollection();
            AcGe.Point3d pt = new AcGe.Point3d();
            AcGe.Point2d pt2d = new AcGe.Point2d();
            double bSng = 0.0;
            double elevation = 0.0;
            bool closed = false;
            double eVal = 0.0;
            double sVal = 0.0;
            AcDb.ObjectId plyId = AcDb.ObjectId.Null;

            using (AcDb.Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                srcPly = (tr.GetObject(objId, AcDb.OpenMode.ForRead) as AcDb.Polyline);

                if (srcPly != null)
                {
                    // get closed
                    closed = srcPly.Closed;

                    //get Z
                    elevation = srcPly.Elevation;

                    int nbrOfVert = srcPly.NumberOfVertices;
                    int indexPt = 0;
                    double curDist = 0.0;
                    double nxtDist = 0.0;
                    double prmAtDist = 0.0;

                    while (indexPt < nbrOfVert)
                    {
                        pt2d = srcPly.GetPoint2dAt(indexPt);

                        // store 2d points
                        pts2dLst.Add(pt2d);

                        bList.Add(0.0);

                        // store widths
                        sList.Add(sVal);
                        eList.Add(eVal);

                        // calc bulge length
                        bSng = srcPly.GetBulgeAt(indexPt);
                        curDist = srcPly.GetDistanceAtParameter(indexPt);
                        // Only segments that exist are densified: the last vertex starts a segment
                        // only when the polyline is closed, where parameter indexPt + 1 is the end
                        // of the closing segment.
                        if (bSng != 0 && (indexPt < nbrOfVert - 1 || closed))
                        {
                            nxtDist = srcPly.GetDistanceAtParameter(indexPt + 1);
                            // Example: an arc segment from distance 40 to 65 gets points at 50 and
                            // 60; the vertex at 65 is added on the next pass. An arc shorter than
                            // 10 gets no extra points.
                            curDist = curDist + 10;

                            while (curDist < nxtDist)
                            {
                                prmAtDist = srcPly.GetParameterAtDistance(curDist);
                                pt = srcPly.GetPointAtParameter(prmAtDist);
                                pt2d = new AcGe.Point2d(pt.X, pt.Y);
                                pts2dLst.Add(pt2d);
                                bList.Add(0.0);
                                sList.Add(0.0);
                                eList.Add(0.0);
                                curDist = curDist + 10;
                            }
                        }

                        indexPt++;
                    }
                }
            }

            // A polyline needs at least two vertices, so a single point or an empty list creates
            // nothing.
            if (1 < pts2dLst.Count)
            {
                try
                {
                    plyId = smPLine(pts2dLst, bList, sList, eList, elevation, closed);
                }
                catch (System.Exception ex)
                {
                    EditorUtils.Write("\nException: " + ex.Message);
                }
            }

            return plyId;
        }
        /// <summary>
        /// Draws a full ellipse centred on cPt in a plane normal to Z, with the major axis along Y.
        /// Example: majorDia 10 and minorDia 4 give a major axis vector of (0, 5, 0) and a radius
        /// ratio of 0.4.
        /// </summary>
        public static AcDb.ObjectId smEllipse(AcGe.Point3d cPt, double majorDia, double minorDia)
        {
            AcDb.ObjectId eliId = AcDb.ObjectId.Null;

            try
            {
                AcGe.Vector3d zAxis = new AcGe.Vector3d(0, 0, 1);
                AcGe.Vector3d majAxis = new AcGe.Vector3d(0, majorDia / 2.0, 0);
                double mRat = minorDia / majorDia;
                AcDb.Ellipse ellipse = new AcDb.Ellipse(cPt, zAxis, majAxis, mRat, 0, 2 * Math.PI);
                eliId = SMO.addEntityToCurrentDatabase(ellipse);
            }
            catch (System.Exception)
            {
                EditorUtils.Write("\nError creating polyline. ");
            }
            return eliId;
        }
        /// <summary>
        /// Returns the new line's ObjectId, or ObjectId.Null after an editor message if creating or
        /// adding it throws.
        /// </summary>
        public static AcDb.ObjectId smLine(AcGe.Point3d sPt, AcGe.Point3d ePt)
        {
            try
            {
                AcDb.Line line = new AcDb.Line(sPt, ePt);
                return SMO.addEntityToCurrentDatabase(line);
            }
            catch
            {
                EditorUtils.Write("\nError creating line. ");
                return AcDb.ObjectId.Null;
            }
        }
        /// <summary>
        /// Follows the same pattern as smLine for a single DBPoint.
        /// </summary>
        public static AcDb.ObjectId smPoint(AcGe.Point3d sPt)
        {
            try
            {
                AcDb.DBPoint dbPt = new AcDb.DBPoint(sPt);
                return SMO.addEntityToCurrentDatabase(dbPt);
            }
            catch
            {
                EditorUtils.Write("\nError creating point. ");
                return AcDb.ObjectId.Null;
            }
        }
    }
}
