using System;
using System.Diagnostics;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.PipeNetwork.DatabaseServices;

using VellaVo.ACADTools;

namespace LorreZo.SMPipe2Pline {

    // Pipe2Pline
    internal class Pipe2Pline {
        private const int POLY_OPTIONS_COLOR_INDEX = 1;
        private const LineWeight POLY_OPTIONS_LINE_WEIGHT = LineWeight.ByLayer;

        public enum VerticalPosition { Top = 0, Crown = 1, Center = 2, Invert = 3, Bottom = 4 }
        private ObjectId _partFrom;
        private ObjectId _partTo;
        private VerticalPosition _vertPos;
        private Transaction _tr;

        // Constructor.
        public Pipe2Pline(ObjectId i_from, ObjectId i_to, VerticalPosition i_vertPos) {
            _partFrom = i_from;
            _partTo = i_to;
            _vertPos = i_vertPos;
        }

        // Build polyline public method.
        public ObjectId buildPolyline() {
            ObjectId plineId = ObjectId.Null;
            ObjectIdCollection path;
            Autodesk.AutoCAD.Geometry.Point3dCollection vertices;
            // Helper methods read _tr, so they must only run inside this block. An early return
            // disposes the transaction without Commit, so nothing is added and Null reaches the
            // caller.
            using (_tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction()) {
                path = getShortestPath();
                if (path.Count == 0)
                    return plineId;
                vertices = getPipesEnds(path);
                if (vertices.Count == 0)
                    return plineId;
                plineId = createPolyline(vertices);
                _tr.Commit();
            }
            return plineId;
        }

        // Check network public method.
        public bool checkNetwork() {
            bool isError = false;
            // This returns true when FindShortestNetworkPath throws. The Commit has nothing to
            // save, because the method only reads.
            using (_tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction()) {
                double pathCost = double.NaN;
                try {
                    ObjectIdCollection path = Network.FindShortestNetworkPath(_partFrom, _partTo, ref pathCost);
                } catch {
                    // Be carefull the path also can be an invalid object if the structures are
                    // single pass each other. See FindShortestNetworkPath documentation.
                    // http://help.autodesk.com/cloudhelp/2014/ENU/AutoCAD-Civil3D-COM/files/GUID-0ECDC649-FEDF-4517-A387-24C2CF1CDF90-htm.html
                    // To be sure it is safer to test a known path at the very beginning.
                    EditorUtils.Write("\nError: No valid path between selected objects. ");
                    isError = true;
                }
                _tr.Commit();
            }
            return isError;
        }

        // Get Shortest Path private method.
        private ObjectIdCollection getShortestPath() {
            double pathCost = double.NaN;
            // Warning : always get the shortest path in order to have a good direction
            // from first selected point to last selected point.
            ObjectIdCollection path = Network.FindShortestNetworkPath(_partFrom, _partTo, ref pathCost);

            // Debug.
            string dbgStr = "\nFrom {0}: {1} to {2}:{3}";
            Debug.Print(string.Format(dbgStr, _partFrom.ObjectClass.Name, _partFrom, _partTo.ObjectClass.Name, _partTo));

            // Test if he selected the last element of the network or only reached it by
            // the shortest path.
            // According to documentation of Network.FindShortestNetworkPath:
            // When the start object is a Pipe, the start of the path refers to the StartStructure reference. 
            // If EndPipe does not represent the end of the network (that is, if it is hit shorthand), 
            // then it is not returned in the list, but PathCost includes its length. 
            if (_partTo.ObjectClass == RXObject.GetClass(typeof(Pipe)) && !path.Contains(_partTo))
                path.Add(_partTo);

            return path;
        }

        // Get Pipe Ends private method.
        private Autodesk.AutoCAD.Geometry.Point3dCollection getPipesEnds(ObjectIdCollection i_path) {
            Point3dCollection vertices = new Point3dCollection();
            // For each downstream object.
            foreach (ObjectId o in i_path) {
                // Debug.
                Debug.Print("  " + o.ObjectClass.Name + ":" + o);
                // Get a pipe.
                if (o.ObjectClass == RXObject.GetClass(typeof(Pipe))) {
                    Pipe p = _tr.GetObject(o, OpenMode.ForRead) as Pipe;
                    // Pipe diameter.
                    double diameter = p.Radius;

                    // Detect if ends are swapped.
                    if (vertices.Count == 2) {
                        // Runs only on the first pipe after a straight first pipe, which left
                        // exactly two vertices in its own start-to-end order. If this pipe starts
                        // nearer vertices[0], the pair is reversed so that the shared joint
                        // becomes the last vertex.
                        double dist1 = (p.StartPoint - vertices[0]).Length;    // Both right and left have same lengths.
                        double dist2 = (p.StartPoint - vertices[1]).Length;
                        if (dist2 > dist1) {
                            Point3d pt = vertices[0];
                            vertices[0] = vertices[1];
                            vertices[1] = pt;
                        }
                    }

                    // Define proper start & end point according to AutoCAD Civil 3D Shortest path methodology.
                    Point3d stPt, edPt;
                    // Each later pipe is traced from whichever of its ends lies nearer the last
                    // vertex, so a pipe drawn against the flow still continues the chain.
                    if (vertices.Count < 2) {
                        stPt = p.StartPoint;
                        edPt = p.EndPoint;
                    } else if ((p.StartPoint - vertices[vertices.Count - 1]).Length < (p.EndPoint - vertices[vertices.Count - 1]).Length) {
                        stPt = p.StartPoint;
                        edPt = p.EndPoint;
                    } else {
                        stPt = p.EndPoint;
                        edPt = p.StartPoint;
                    }

                    // Calculate z shift value according to section (round pipe).
                    double zShift = 0;
                    switch (_vertPos) {
                        case VerticalPosition.Bottom:
                            // Half the outer or inner height moves the centreline to the outside
                            // or inside of the section. For example, an InnerHeight of 0.6 gives
                            // -0.3 for Invert.
                            zShift = -p.OuterHeight / 2;
                            break;
                        case VerticalPosition.Invert:
                            zShift = -p.InnerHeight / 2;
                            break;
                        case VerticalPosition.Center:
                            zShift = 0;
                            break;
                        case VerticalPosition.Crown:
                            zShift = p.InnerHeight / 2;
                            break;
                        case VerticalPosition.Top:
                            zShift = p.OuterHeight / 2;
                            break;
                        default:
                            zShift = 0;
                            break;
                    }

                    // Calculate true z shift in 3D space.
                    double AngleZ = Math.Asin((edPt.Z - stPt.Z) / p.Length3DCenterToCenter);
                    // The vertical offset is scaled by the cosine of the slope. For example, a
                    // rise of 3 over a length of 5 gives asin(0.6), and cos of that is 0.8. An
                    // Invert shift of -0.3 then becomes -0.24.
                    zShift = zShift * Math.Cos(AngleZ);     // zShift correction in 3D space.

                    // Add pipe ends considering if swapped ends and shift value.
                    Point3d zstPt = new Point3d(stPt.X, stPt.Y, stPt.Z + zShift);
                    Point3d zedPt = new Point3d(edPt.X, edPt.Y, edPt.Z + zShift);

                    // How many add length?
                    int k = vertices.Count;
                    if (0 < k) {
                        // Check if the ends are not coincident on index [k-1]
                        Point3d pt = vertices[k - 1];
                        // The start point is skipped when it matches the previous pipe's end
                        // within 1e-06 on every axis. This keeps a duplicate vertex out of each
                        // joint.
                        if (!((SMMath.smEqual(pt.X, zstPt.X, 1e-06)) &&
                             (SMMath.smEqual(pt.Y, zstPt.Y, 1e-06)) &&
                                (SMMath.smEqual(pt.Z, zstPt.Z, 1e-06)))) {
                            // Add both with 0 radius.
                            vertices.Add(zstPt);
                        }
                    } else if (0 == k) {
                        // First add both with 0 radius.
                        vertices.Add(zstPt);
                    }

                    // Check if diameter is positive or cero.
                    if (0 == diameter) {
                        // Add only end point in 3D space.
                        vertices.Add(zedPt);
                    } else {
                        // Define arc middle point according to its start, end and radius.
                        double crnTotalAngle;

                        // We will find the arc middle angle point by splitting it in 2.
                        double midParameter = (p.StartParam + p.EndParam) / 2;
                        // The point at the middle parameter lies on the curve, so it fixes the
                        // circle through the start and end points.
                        Point3d midpoint = p.GetPointAtParam(midParameter);

                        // Find arc start, end and center points.
                        SMMath.Arc3Pnts arc3Pnts = SMMath.smArc3Pnts(stPt, midpoint, edPt);
                        Point3d stArcPt = arc3Pnts.stPnt;
                        Point3d edArcPt = arc3Pnts.edPnt;
                        Point3d cenArcPt = arc3Pnts.radPnt;

                        // Calculate arc angles in radians.
                        double angStArc = SMPoints.Angle(cenArcPt, stArcPt);
                        double angEdArc = SMPoints.Angle(cenArcPt, edArcPt);

                        // Calculate arc total angle, length and z length.
                        crnTotalAngle = SMMath.AATR(angStArc, angEdArc);
                        // This is the arc length, the angle times the radius. For example, 0.5 rad
                        // at radius 100 gives 50.
                        double arcLength = crnTotalAngle * diameter;
                        // Filler vertices are spaced 10 units along the arc, or 5 when the radius
                        // is under 50.
                        double crnTotalLength = 10;

                        // Define how polyline will curve.
                        if (diameter < 50) {
                            crnTotalLength = 5;
                        }

                        // Filler to create the filler arc points.
                        double crnTotalLengthFiller = crnTotalLength;

                        // Arch absolute Z height.
                        double startHeight = zstPt.Z, endHeight = zedPt.Z;

                        // Calculate Z step per length unit along the arc.
                        double crnSumZStep = (endHeight - startHeight) / arcLength;

                        // Find the arc bulge and its direction.
                        SMMath.Arc2Bulge arc2Bulge = SMMath.smArc2Bulge(angStArc, angEdArc, cenArcPt, diameter);
                        double crnBulge = arc2Bulge.bulge;
                        // The bulge sign is reversed when the arc's end from smArc3Pnts does not
                        // match the pipe's end in XY. This ties the sign to the direction of
                        // travel.
                        if (!(SMMath.smEqual(zedPt.X, edArcPt.X, 1e-06) && SMMath.smEqual(zedPt.Y, edArcPt.Y, 1e-06)))
                            crnBulge = -crnBulge;

                        // Set incremental steps.
                        double crnStep = 0;
                        double crnPointSumStep = 0;
                        // A positive bulge steps the angle forward from the start angle; otherwise
                        // the angle steps backward from the end angle. Each step is the spacing
                        // divided by the radius. For example, 10 / 100 gives 0.1 rad.
                        if (0 < crnBulge) {
                            crnStep = crnTotalLength / diameter;
                            crnPointSumStep = angStArc;
                        } else {
                            crnStep = -(crnTotalLength / diameter);
                            crnPointSumStep = angEdArc;
                        }

                        // Calculate arc points.
                        while (crnTotalLengthFiller < arcLength) {
                            // Calculate z at point
                            double zCrnAtPoint = startHeight + crnSumZStep * crnTotalLengthFiller;

                            // Increment points in x, y space.
                            crnTotalLengthFiller += crnTotalLength;
                            // With an arc length of 50 and a spacing of 10, this loop adds filler
                            // points at 10, 20, 30 and 40. Each point's Z is taken at the distance
                            // before the increment.
                            crnPointSumStep += crnStep;
                            edArcPt = SMPoints.Polar(cenArcPt, crnPointSumStep, diameter);

                            // Set a filler arc point as a middle point.
                            edArcPt = new Point3d(edArcPt.X, edArcPt.Y, zCrnAtPoint);
                            vertices.Add(edArcPt);
                        }

                        // Check if the last part is present and abort last point generation.
                        if (!(SMMath.smEqual(zedPt.X, edArcPt.X, 1e-06) && SMMath.smEqual(zedPt.Y, edArcPt.Y, 1e-06))) {
                            vertices.Add(zedPt);
                        }
                    }
                }
            }
            return vertices;
        }

        // Create Polyline3d private method.
        private ObjectId createPolyline(Autodesk.AutoCAD.Geometry.Point3dCollection i_vertices) {
            ObjectId plineId = ObjectId.Null;
            // This is an open polyline with straight segments, so curved pipes appear only through
            // their filler vertices.
            Polyline3d pline = new Polyline3d(Poly3dType.SimplePoly, i_vertices, false);
            // Database defaults are applied first so that the lineweight set after them is kept.
            pline.SetDatabaseDefaults();
            pline.LineWeight = POLY_OPTIONS_LINE_WEIGHT;
            plineId = AppendEntity(pline, _tr);
            return plineId;
        }


        // Appending an entity to DB
        public static ObjectId AppendEntity(Entity i_Ent, Transaction i_Tr) {
            Database db = HostApplicationServices.WorkingDatabase;
            BlockTable bt = (BlockTable)i_Tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
            BlockTableRecord btr = (BlockTableRecord)i_Tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);
            ObjectId plineId = btr.AppendEntity(i_Ent);
            // The entity must be added to the transaction after AppendEntity. It is saved only
            // when the caller commits.
            i_Tr.AddNewlyCreatedDBObject(i_Ent, true);
            return plineId;
        }

    }


    // Pipe2Pline
    public class Commands {

        [CommandMethod("LorreZoCommands", "SM_P23DP", null, CommandFlags.Modal, null, "LORREZO.CHM", "P23DP")]
        public static void PipeNetworkToPolyline3D() {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            EditorUtils.Write("\nCreate a planview 3D polyline along a Civil 3D pipe network. ");

            // Select resulting particule means that you cannot select an alignment :-)
            ObjectId sourcePartId, destPartId = ObjectId.Null;
            // Ask first particule.
            PromptEntityOptions peo = new PromptEntityOptions("\nSelect starting structure or pipe: ");
            peo.SetRejectMessage("\nSelected entity must be of type: Structure, Pipe ");
            peo.AddAllowedClass(typeof(Pipe), true);
            peo.AddAllowedClass(typeof(Structure), true);
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                return;
            sourcePartId = per.ObjectId;

            // Ask second particule and loop while no valid path in order to avoi single pass each other.
            Pipe2Pline pl = null;
            peo = new PromptEntityOptions("\nSelect ending structure or pipe: ");
            peo.SetRejectMessage("\nSelected entity must be of type: Structure, Pipe ");
            peo.AddAllowedClass(typeof(Pipe), true);
            peo.AddAllowedClass(typeof(Structure), true);
            // The ending part is asked for again until checkNetwork finds a path. The starting
            // part stays fixed, and cancelling ends the command.
            bool isError = true;
            while (isError) {
                per = ed.GetEntity(peo);
                if (per.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    return;
                destPartId = per.ObjectId;
                // For any return error we have to redo the operation.
                pl = new Pipe2Pline(sourcePartId, destPartId, Pipe2Pline.VerticalPosition.Invert);
                isError = pl.checkNetwork();
            }

            // Ask vertical positon.
            PromptKeywordOptions pko = new PromptKeywordOptions("\nPipe elevation to use [Top/CRown/CEnter/Invert/Bottom]", "Top CRown CEnter Invert Bottom");
            // Pressing Enter selects Invert.
            pko.Keywords.Default = "Invert";
            PromptResult pkr = ed.GetKeywords(pko);
            if (pkr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                return;
            // Map vertical position.
            Pipe2Pline.VerticalPosition vertPosition = Pipe2Pline.VerticalPosition.Invert;
            // The cases must match the keyword list exactly, capitals included. Any other result
            // keeps Invert.
            switch (pkr.StringResult) {
                case "Top":
                    vertPosition = Pipe2Pline.VerticalPosition.Top;
                    break;
                case "CRown":
                    vertPosition = Pipe2Pline.VerticalPosition.Crown;
                    break;
                case "CEnter":
                    vertPosition = Pipe2Pline.VerticalPosition.Center;
                    break;
                case "Invert":
                    vertPosition = Pipe2Pline.VerticalPosition.Invert;
                    break;
                case "Bottom":
                    vertPosition = Pipe2Pline.VerticalPosition.Bottom;
                    break;
            }

            // Build polyline3d from pipes.
            Pipe2Pline pipe2Pline = new Pipe2Pline(sourcePartId, destPartId, vertPosition);
            ObjectId plineId = pipe2Pline.buildPolyline();
            if (plineId == ObjectId.Null)
                EditorUtils.Write("\nError: Could not create the polyline. ");
            else
                EditorUtils.Write("\n3D Polyline successfully created. ");
        }

    }


    // Pipe2Pline
    public class MyPlugin : IExtensionApplication {
        void IExtensionApplication.Initialize() {
            // Check AutoCAD version.
            double cadVersion = SMSetup.AutoCADVersion();
            // Only a version of exactly 18.2 passes. Throwing from Initialize stops the extension
            // from loading.
            if (!((18.2 <= cadVersion) &&
                    (18.2 >= cadVersion))) {
                EditorUtils.Write("\nWarning: Cannot load SmartPipe2Pline.dll It was written for AutoCAD Civil 3D 2012. ");
                throw new System.Exception();
            }

            // Initialize and welcome message
            EditorUtils.Write("\nInitializing: LorreZo: Pipe to Polyline. ");
            EditorUtils.Write("\nCopyright © LorreZo, Inc. 1989-2015");
        }

        void IExtensionApplication.Terminate() {
        }
    }


}
