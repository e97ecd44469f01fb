/*
 * Turns a route through a pipe network into a 3D polyline in model space. The command supplies the
 * two end parts and a vertical position. buildPolyline opens a transaction on the active drawing
 * and keeps it in _tr. It then takes the shortest path, lets getPipesEnds walk its pipes into an
 * ordered vertex list, and passes that list to createPolyline, which appends the entity through
 * AppendEntity. getPipesEnds and createPolyline read _tr, so they work only while buildPolyline's
 * transaction is open. checkNetwork separately tests that a path exists.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using VellaVoDr = VellaVo.ACADTools;

namespace LorreZo.SMPipe2Pline
{
    class Pipe2Pline
    {
        private const int POLY_OPTIONS_COLOR_INDEX = 1;
        private const Autodesk.AutoCAD.DatabaseServices.LineWeight POLY_OPTIONS_LINE_WEIGHT = Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLayer;

        private ObjectId _partFrom;
        private ObjectId _partTo;
        private VerticalPosition _vertPos;
        /// <summary>
        /// Set by buildPolyline or checkNetwork and disposed at the end of that method's using
        /// block, so it is stale outside those calls.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Transaction _tr;

        public Pipe2Pline(ObjectId i_from, ObjectId i_to, VerticalPosition i_vertPos)
        {
            _partFrom = i_from;
            _partTo = i_to;
            _vertPos = i_vertPos;
        }

        /// <summary>
        /// Returns the new polyline's id, or ObjectId.Null when the path or the vertex list is
        /// empty. Those early returns dispose the transaction without Commit, so nothing is
        /// written.
        /// </summary>
        public ObjectId buildPolyline()
        {
            ObjectId alignID = ObjectId.Null;
            _tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();

            using (_tr)
            {
                // Get the shortest path between the 2 selected network parts and get the resulting points
                // (vertices of the resulting polyline)
                ObjectIdCollection shortestPath = getShortestPath();
                if (shortestPath.Count == 0)
                {
                    return alignID;
                }

                Point3dCollection pipesEnds = getPipesEnds(shortestPath);
                if (pipesEnds.Count == 0)
                {
                    return alignID;
                }

                // Create the polyline from array of points list
                alignID = createPolyline(pipesEnds);

                _tr.Commit();
            }
            return alignID;
        }

        /// <summary>
        /// Returns true when the lookup fails and false when a path exists. Any exception from
        /// FindShortestNetworkPath is caught and reported on the command line. The path itself is
        /// discarded, and the transaction is committed either way.
        /// </summary>
        public Boolean checkNetwork()
        {
            Boolean blnFailed = false;
            ObjectId objPoly = ObjectId.Null;
            _tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();
            using (_tr)
            {
                double dblLength = Double.NaN;
                ObjectIdCollection shortestPath;
                try
                {
                    shortestPath = Network.FindShortestNetworkPath(_partFrom, _partTo, ref dblLength);
                }
                catch
                {
                    VellaVo.ACADTools.EditorUtils.Write("\nError: No valid path between selected objects. ");
                    blnFailed = true;
                }
                _tr.Commit();
            }
            return blnFailed;
        }

        private ObjectIdCollection getShortestPath()
        {
            double dblLength = Double.NaN;
            ObjectIdCollection shortestPath = Network.FindShortestNetworkPath(_partFrom, _partTo, ref dblLength);

            // NOTE: return does not include the endpart. point so add the pipeEnd on the end of the collection

            Debug.Print(string.Format("\nFrom {0}: {1} to {2}:{3}",
                                      _partFrom.ObjectClass.Name, _partFrom,
                                      _partTo.ObjectClass.Name, _partTo));

            // Only a Pipe end part is appended, and only if it is absent, so it is never listed
            // twice. A Structure end part is not added, and getPipesEnds would skip it anyway.
            if (_partTo.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Pipe)) && !shortestPath.Contains(_partTo))
                shortestPath.Add(_partTo);

            return shortestPath;
        }

        /// <summary>
        /// Builds the vertex list pipe by pipe in path order, skipping every part that is not a
        /// pipe, so a path with no pipes gives an empty list. Each pipe is oriented so that its
        /// nearer end follows the previous vertex and is shifted to the chosen height. A straight
        /// pipe adds its two ends; a curved pipe is sampled along its arc.
        /// </summary>
        private Point3dCollection getPipesEnds(ObjectIdCollection i_path)
        {
            Point3dCollection pipesEndsList = new Point3dCollection();
            int pipeCount = 0;

            foreach (ObjectId objId in i_path)
            {
                Debug.Print(string.Format("  {0}:{1}", objId.ObjectClass.Name, objId));

                if (objId.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Pipe)))
                {

                    Autodesk.Civil.DatabaseServices.Pipe objPipe = (Autodesk.Civil.DatabaseServices.Pipe)(_tr.GetObject(objId, OpenMode.ForRead));
                    double dblPipeRadius = objPipe.Radius;

                    // if number of pipes to make Polyline is >1 make sure next pipe starts at end of previous pipe
                    if (++pipeCount == 2)
                    {
                        double dblDistSt = (objPipe.StartPoint - pipesEndsList[0]).Length;
                        double dblDistEd = (objPipe.StartPoint - pipesEndsList[pipesEndsList.Count - 1]).Length;

                        // reverse pipesEndsList?
                        if (dblDistEd > dblDistSt)
                        {
                            for (int i = 0, j = pipesEndsList.Count - 1; i < j; i++, j--)
                            {
                                Point3d temp = pipesEndsList[i];
                                pipesEndsList[i] = pipesEndsList[j];
                                pipesEndsList[j] = temp;
                            }
                        }
                    }

                    Point3d stPnt;
                    Point3d endPnt;
                    // The first pipe keeps its stored direction; each later pipe starts at
                    // whichever end is nearer the last vertex.
                    if (pipesEndsList.Count < 2)
                    {
                        stPnt = objPipe.StartPoint;
                        endPnt = objPipe.EndPoint;
                    }
                    else
                    {
                        double dblDistSt = (objPipe.StartPoint - pipesEndsList[pipesEndsList.Count - 1]).Length;
                        double dblDistEd = (objPipe.EndPoint - pipesEndsList[pipesEndsList.Count - 1]).Length;

                        if (dblDistSt < dblDistEd)
                        {
                            stPnt = objPipe.StartPoint;
                            endPnt = objPipe.EndPoint;
                        }
                        else
                        {
                            stPnt = objPipe.EndPoint;
                            endPnt = objPipe.StartPoint;
                        }
                    }

                    // vertical adjustment
                    double dblVAdjust = 0;
                    // Bottom and Top offset by half the outer height, Invert and Crown by half the
                    // inner height, with Bottom and Invert going downward. Center keeps the
                    // centreline.
                    switch (_vertPos)
                    {
                        case VerticalPosition.Bottom:
                            dblVAdjust = -objPipe.OuterHeight / 2;
                            break;
                        case VerticalPosition.Invert:
                            dblVAdjust = -objPipe.InnerHeight / 2;
                            break;
                        case VerticalPosition.Center:
                            dblVAdjust = 0;
                            break;
                        case VerticalPosition.Crown:
                            dblVAdjust = objPipe.InnerHeight / 2;
                            break;
                        case VerticalPosition.Top:
                            dblVAdjust = objPipe.OuterHeight / 2;
                            break;
                    }

                    // The offset is scaled by the cosine of the slope angle. Example: a rise of 1
                    // over a centre-to-centre length of 10 gives asin(0.1) ≈ 0.1002 rad and a
                    // cosine ≈ 0.995, so Invert with an inner height of 0.6 moves Z by about
                    // -0.2985.
                    double dblPipeSlope = Math.Asin((endPnt.Z - stPnt.Z) / objPipe.Length3DCenterToCenter);
                    dblVAdjust *= Math.Cos(dblPipeSlope);

                    Point3d realStPnt = new Point3d(stPnt.X, stPnt.Y, stPnt.Z + dblVAdjust);
                    Point3d realEndPnt = new Point3d(endPnt.X, endPnt.Y, endPnt.Z + dblVAdjust);

                    int iPipeEndsCount = pipesEndsList.Count;

                    // The start point is skipped when smEqual matches it to the last vertex on all
                    // three axes, so joined pipes give no doubled vertex.
                    if (0 < iPipeEndsCount)
                    {
                        Point3d pFirst = pipesEndsList[iPipeEndsCount - 1];

                        if (!(VellaVoDr.SMMath.smEqual(pFirst.X, realStPnt.X) && VellaVoDr.SMMath.smEqual(pFirst.Y, realStPnt.Y) &&
                            VellaVoDr.SMMath.smEqual(pFirst.Z, realStPnt.Z)))
                        {
                            pipesEndsList.Add(realStPnt);
                        }
                    }
                    else
                    {
                        pipesEndsList.Add(realStPnt);
                    }

                    // We are done if pipe radius is 0
                    if (0.0 == dblPipeRadius)
                    {
                        pipesEndsList.Add(realEndPnt);
                        continue;
                    }

                    // Ok, we need to make an arc now.  Radius is nonnegative

                    // Get the XY position on the floor
                    // of the center point on the pipe curve
                    // then find out the absolute Z position
                    // of the same point.
                    // Then add 3 points:  start, absoluteCoord, end
                    // along with the arc segment parameters

                    double dblStrt = objPipe.StartParam;
                    double dblEnd = objPipe.EndParam;
                    double dblMidParam = (dblStrt + dblEnd) / 2;
                    Point3d pARCap = objPipe.GetPointAtParam(dblMidParam);
                    // The arc's centre comes from the two unshifted ends and the point at the
                    // middle parameter. Only the Z of the sampled vertices uses the adjusted
                    // heights.
                    VellaVoDr.SMMath.Arc3Pnts arcPnts3 = VellaVoDr.SMMath.smArc3Pnts(stPnt, pARCap, endPnt);
                    Point3d p0 = arcPnts3.stPnt;
                    Point3d p2 = arcPnts3.edPnt;
                    Point3d p1 = arcPnts3.radPnt;
                    double angSt = VellaVoDr.SMPoints.Angle(p1, p0);
                    double angEd = VellaVoDr.SMPoints.Angle(p1, p2);
                    double angArc = VellaVoDr.SMMath.AATR(angSt, angEd);
                    // Vertices are spaced along this length, which is AATR's result for the two
                    // angles times the radius.
                    double dblArcLength = angArc * dblPipeRadius;

                    // The drawing setting written by the command's Chord option, or 10.0 if it is
                    // unset.
                    double LatStep = VellaVoDr.SMTools.GetDwg("LorreZoPipeLength", 10.0);

                    // For radii under 50, a step of 10 or more is halved (10 → 5, 12 → 6) and a
                    // smaller step becomes 5 (8 → 5).
                    if (dblPipeRadius < 50)
                    {
                        if (10 <= LatStep)
                        {
                            LatStep /= 2;
                        }
                        else
                        {
                            LatStep = 5;
                        }
                    }

                    // Sampling starts one step in because the start point is already listed.
                    double dblLenSum = LatStep;

                    double dblStartZ = realStPnt.Z;
                    double dblEndZ = realEndPnt.Z;
                    // Z changes linearly with distance along the arc, from the adjusted start
                    // height to the adjusted end height.
                    double dblSlope = (dblEndZ - dblStartZ) / (dblArcLength);

                    // Get end point bulge
                    VellaVoDr.SMMath.Arc2Bulge arcBulge = VellaVoDr.SMMath.smArc2Bulge(angSt, angEd, p1, dblPipeRadius);
                    double bulge = arcBulge.bulge;
                    // The sign depends on whether the adjusted end matches the arc end from
                    // smArc3Pnts in XY. Only this sign is used below, to pick the sweep direction.
                    if (VellaVoDr.SMMath.smEqual(realEndPnt.X, p2.X) && VellaVoDr.SMMath.smEqual(realEndPnt.Y, p2.Y))
                    {
                        bulge = +bulge;
                    }
                    else
                    {
                        bulge = -bulge;
                    }

                    // Now spiral along the 3D arc
                    p2 = realStPnt; // the last vertex so far, for the "already at end?" test below

                    double dblStep = 0.0;
                    double dblRotateAngle = 0.0;

                    // A positive bulge steps forward from the start angle; otherwise the steps go
                    // backward from the end angle. Each step is LatStep / radius radians, so
                    // radius 40 with step 5 gives 0.125 rad.
                    if (0.0 < bulge)
                    {
                        dblStep = LatStep / dblPipeRadius;
                        dblRotateAngle = angSt;
                    }
                    else
                    {
                        dblStep = -(LatStep / dblPipeRadius);
                        dblRotateAngle = angEd;
                    }

                    // Each pass adds one vertex on the circle around p1 at the next angle, with Z
                    // taken from the grade. Example: an arc length of 20 with step 5 adds vertices
                    // at 5, 10 and 15, and the end follows after the loop.
                    for (; dblLenSum < dblArcLength; dblLenSum += LatStep)
                    {
                        double dblZ = dblStartZ + dblSlope * dblLenSum;

                        dblRotateAngle += dblStep;
                        // Get a 2d point
                        p2 = VellaVoDr.SMPoints.Polar(p1, dblRotateAngle, dblPipeRadius);
                        // X, Y calculated above; Z now applied
                        p2 = new Point3d(p2.X, p2.Y, dblZ);

                        pipesEndsList.Add(p2);
                    } // end PART 2 loop

                    // If the loop did not run, p2 still holds realStPnt. The end is added unless
                    // the last vertex already lies on it in XY.
                    if (!(VellaVoDr.SMMath.smEqual(realEndPnt.X, p2.X) && VellaVoDr.SMMath.smEqual(realEndPnt.Y, p2.Y)))
                    {
                        pipesEndsList.Add(realEndPnt);
                    }
                }
            }
            return pipesEndsList;
        }

        /// <summary>
        /// Makes an open polyline of straight segments through the vertices in order. It uses the
        /// drawing defaults except for a ByLayer line weight and appends through the shared
        /// transaction.
        /// </summary>
        private ObjectId createPolyline(Point3dCollection i_vertices)
        {
            ObjectId alignID = ObjectId.Null;
            Polyline3d alignment = new Polyline3d(Poly3dType.SimplePoly, i_vertices, false);
            alignment.SetDatabaseDefaults();

            alignment.LineWeight = POLY_OPTIONS_LINE_WEIGHT;

            alignID = AppendEntity(alignment, _tr);

            return alignID;
        }

        /// <summary>
        /// Adds the entity to model space of the working database and registers it with the
        /// transaction, so Commit keeps it and ending without Commit drops it.
        /// </summary>
        public static ObjectId AppendEntity(Autodesk.AutoCAD.DatabaseServices.Entity i_Ent, Autodesk.AutoCAD.DatabaseServices.Transaction i_Tr)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // Open the Block table record Model space for write
            BlockTable blockTable = (BlockTable)i_Tr.GetObject(db.BlockTableId,
                                        OpenMode.ForRead, false);

            BlockTableRecord objSpace =
                (BlockTableRecord)i_Tr.GetObject(blockTable[BlockTableRecord.ModelSpace],
                                        OpenMode.ForWrite, false);

            ObjectId entId = objSpace.AppendEntity(i_Ent);
            i_Tr.AddNewlyCreatedDBObject(i_Ent, true);

            return entId;

        }

        public enum VerticalPosition
        {
            Top,
            Crown,
            Center,
            Invert,
            Bottom
        }

    }
}
