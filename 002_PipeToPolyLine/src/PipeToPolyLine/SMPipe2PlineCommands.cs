/*
 * Drives the conversion. It asks for a start part, optionally updating the chord length stored in
 * the drawing, then for an end part, retrying until checkNetwork finds a path. It then asks for
 * the pipe height to follow, builds the 3D polyline and reports the result. The chord length it
 * saves is the value getPipesEnds reads when sampling curved pipes.
 */
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using VellaVo = LorreZo;
using VellaVoDr = VellaVo.ACADTools;

[assembly: CommandClass(typeof(LorreZo.SMPipe2Pline.Commands))]

namespace LorreZo.SMPipe2Pline
{
    public class Commands
    {
        // New Pipe to Pline 3D
        [CommandMethod("LorreZoCommands", "SM_P23DP", null, CommandFlags.Modal, null, "LORREZO.CHM", "P23DP")]
        public static void PipeNetworkToPolyline3D()
        {
            // Get the current document and database
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            // Read here only to show the setting and to seed the Chord prompt's default.
            double dblLatStep = VellaVoDr.SMTools.GetDwg("LorreZoPipeLength", 10.0);

            VellaVoDr.EditorUtils.Write("\nCreate a planview 3D polyline along a Civil 3D pipe network. ");
            VellaVoDr.EditorUtils.Write("\nSettings: Chord Length = " + dblLatStep.ToString("0.00"));

            ObjectId objIdFrom = new ObjectId();
            ObjectId objIdTo = new ObjectId();

            // start get input loop
            for (; ; )
            {
                // get first structure or pipe
                PromptEntityOptions eOpts = new PromptEntityOptions("\nSelect starting structure or pipe or");
                eOpts.SetRejectMessage("\nSelected entity must be of type: Structure, Pipe ");
                eOpts.AddAllowedClass(typeof(Pipe), true);
                eOpts.AddAllowedClass(typeof(Structure), true);
                eOpts.Keywords.Add("Chord");
                eOpts.AppendKeywordsToMessage = true;

                PromptEntityResult eRes = ed.GetEntity(eOpts);

                if (eRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    objIdFrom = eRes.ObjectId;
                    break;
                }
                else if (eRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword)
                {
                    // Zero and negative values are refused by the prompt, so values entered here
                    // are positive.
                    PromptDoubleOptions dOpts = new PromptDoubleOptions("\nEnter chord length");
                    dOpts.DefaultValue = dblLatStep;
                    dOpts.AllowNegative = false;
                    dOpts.AllowZero = false;
                    dOpts.UseDefaultValue = true;

                    PromptDoubleResult dRes = ed.GetDouble(dOpts);

                    if (dRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                    {
                        return;
                    }

                    dblLatStep = dRes.Value;
                    // Any status other than Cancel stores dRes.Value, and a later Chord entry
                    // offers it as the default.
                    VellaVoDr.SMTools.SetDwg("LorreZoPipeLength", dblLatStep);

                    continue;
                }

                return;
            } //end for

            // get second structure or pipe
            PromptEntityOptions peOpts = new PromptEntityOptions("\nSelect ending structure or pipe: ");
            peOpts.SetRejectMessage("\nSelected entity must be of type: Structure, Pipe ");
            peOpts.AddAllowedClass(typeof(Pipe), true);
            peOpts.AddAllowedClass(typeof(Structure), true);

            bool blnFailed = true;
            // Repeats the end selection while checkNetwork reports failure. The Invert position
            // passed here does not affect that check.
            for (; blnFailed; )
            {
                PromptEntityResult pEnt = ed.GetEntity(peOpts);

                if (pEnt.Status != PromptStatus.OK) return;

                objIdTo = pEnt.ObjectId;

                Pipe2Pline objPipe2Pline = new Pipe2Pline(objIdFrom, objIdTo, Pipe2Pline.VerticalPosition.Invert);

                blnFailed = objPipe2Pline.checkNetwork();
            }

            // The capitals give the shortcuts CR and CE, which tell Crown and Center apart. The
            // switch matches the same full names, and Invert stays the choice if nothing matches.
            PromptKeywordOptions pkOpts = new PromptKeywordOptions("\nPipe elevation to use [Top/CRown/CEnter/Invert/Bottom]", "Top CRown CEnter Invert Bottom");
            pkOpts.Keywords.Default = "Invert";

            PromptResult pKey = ed.GetKeywords(pkOpts);

            if (pKey.Status != PromptStatus.OK) return;

            Pipe2Pline.VerticalPosition eVert = Pipe2Pline.VerticalPosition.Invert;
            switch (pKey.StringResult)
            {
                case "Top":
                    eVert = Pipe2Pline.VerticalPosition.Top;
                    break;
                case "CRown":
                    eVert = Pipe2Pline.VerticalPosition.Crown;
                    break;
                case "CEnter":
                    eVert = Pipe2Pline.VerticalPosition.Center;
                    break;
                case "Invert":
                    eVert = Pipe2Pline.VerticalPosition.Invert;
                    break;
                case "Bottom":
                    eVert = Pipe2Pline.VerticalPosition.Bottom;
                    break;
            }

            // A new instance carries the chosen position, since the instances from the check loop
            // were built with Invert.
            Pipe2Pline myPipe2Pline = new Pipe2Pline(objIdFrom, objIdTo, eVert);

            ObjectId objPoly = myPipe2Pline.buildPolyline();

            // A Null id means buildPolyline found no path or no vertices and wrote nothing.
            if (objPoly == ObjectId.Null)
            {
                VellaVoDr.EditorUtils.Write("\nError: Could not create the polyline. ");
            }
            else
            {
                VellaVoDr.EditorUtils.Write("\n3D Polyline successfully created. ");
            }

        } // end Sub 
    } // end class
} // end namespace
