/*
 * Exposes Civil 3D survey features to AutoLISP. smToolspaceToggle sends the AECCSURVEY command
 * through acedCmd, and smToolspaceSurvey reports whether the Toolspace is shown with its survey
 * palette. smGetSurvPtObj takes one integer point number and calls GetSurveyObjects to fill the
 * static COM application and document fields. It then walks each survey project and network to
 * return the matching point's COM object. g_oAeccSurveyDoc is set only in GetSurveyObjects, so
 * that call must succeed before the field is read.
 */
using System; 
using Autodesk.Civil;
using Autodesk.AECC.Interop.UiSurvey;
using Autodesk.AECC.Interop.Survey;

using Autodesk.AutoCAD;
using System.Runtime.InteropServices;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGe = Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.AeccUiMgd;
using Autodesk.AutoCAD.Runtime;

[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DSurvey))]
namespace VellaVo.C3DTools
{
    class C3DSurvey
    {
        [LispFunction("smToolspaceToggle")]
        public void toolspaceToggle(ResultBuffer resBuf)
        {
            ResultBuffer rb = new ResultBuffer();
            // The buffer carries the command name, and its UnmanagedObject pointer is what the
            // native acedCmd call reads.
            rb.Add(new TypedValue(5005, "AECCSURVEY"));

            // Now call acedCmd with the out ResultBuffer
            acedCmd(rb.UnmanagedObject);
            return;

        }

        [LispFunction("smToolspaceSurvey")]
        public bool toolspaceSurvey(ResultBuffer resBuf)
        {
            // Stays false unless both checks below pass, so a hidden Toolspace yields false even
            // when the survey palette exists.
            bool SurveyToolbarVisible = false;
            Toolspace psToolspace = new Toolspace();

            if (psToolspace.IsVisible == true)
            {
                if (psToolspace.PaletteExists(PaletteType.SurveyPalette))
                    SurveyToolbarVisible = true;
            }
            return SurveyToolbarVisible;
        }

        /// <summary>
        /// Declares the acedCmd export of acad.exe so a ResultBuffer's unmanaged pointer can be
        /// passed to it directly; toolspaceToggle ignores the returned int.
        /// </summary>
        [DllImport("acad.exe", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedCmd")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern int acedCmd(IntPtr resbuf);

        // Interop objects
        public static AeccSurveyApplication g_oCivilSurveyApp;
        /// <summary>
        /// Filled from the application's ActiveDocument in GetSurveyObjects; smGetSurvPtObj reads
        /// its Projects.
        /// </summary>
        public static AeccSurveyDocument g_oAeccSurveyDoc;

        /// <summary>
        /// Any exception from GetInterfaceObject is swallowed rather than propagated; a null
        /// application field leads to the error message and a false result.
        /// </summary>
        public static bool GetSurveyObjects()
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            bool ReturnBool = false;

            string sInterFaceObject = "AeccXUiSurvey.AeccSurveyApplication.9.0";

            try
            {
                g_oCivilSurveyApp = (AeccSurveyApplication)((Autodesk.AutoCAD.Interop.IAcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).GetInterfaceObject(sInterFaceObject);
            }
            catch
            {
            }

            if (g_oCivilSurveyApp == null)
            {
                ed.WriteMessage("\nError creating " + sInterFaceObject + ", exit. ");
                return ReturnBool;
            }
            else
                g_oAeccSurveyDoc = (AeccSurveyDocument)g_oCivilSurveyApp.ActiveDocument;

            return true;

        }

        [LispFunction("smGetSurvPtObj")]
        public Object smGetSurvPtObj(ResultBuffer resbuf)
        {
            // Validate arguments
            AeccSurveyPoint thisSurveyPoint = null;
            Autodesk.AutoCAD.DatabaseServices.ResultBuffer retBuf =
              new Autodesk.AutoCAD.DatabaseServices.ResultBuffer();
            Autodesk.AutoCAD.EditorInput.Editor m_edit = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
           
            // A null buffer means no arguments were given, and this check has to come before
            // AsArray is called.
            if (resbuf == null)
            {
                m_edit.WriteMessage("\n; error too few arguments: point number ");
                return null;
            }
            System.Array args = resbuf.AsArray();

            if (args.Length != 1)
            {
                m_edit.WriteMessage("\n; error too many arguments: point number ");
                return null;
            }
            
            TypedValue[] thisArg = resbuf.AsArray();
            // Only the single argument is checked: a 16-bit or 32-bit integer passes, while
            // anything else, such as a real or a string, prints the message and returns null.
            for (int ind = 0; ind < 1; ++ind)
            {
                if (thisArg[ind].TypeCode == (short)Autodesk.AutoCAD.Runtime.LispDataType.Int16)
                {
                }
                else if (thisArg[ind].TypeCode == (short)LispDataType.Int32)
                {
                }
                else
                {
                    m_edit.WriteMessage("\nInvalid argument. not integer. ");
                    return null;
                }
            }

            // For example, (smGetSurvPtObj 25) gives PointNumber 25.
            int PointNumber = Convert.ToInt32(((Autodesk.AutoCAD.DatabaseServices.TypedValue)(args.GetValue(0))).Value);

            bool wasGotten = GetSurveyObjects();

            if (!wasGotten)
                return null;

            try
            {
                foreach (AeccSurveyProject proj in g_oAeccSurveyDoc.Projects)
                {
                    AeccSurveyNetworks adocN;

                    // Reading Networks can throw for a project that is not open; the catch opens
                    // the project and reads the property again, and a second failure falls through
                    // to the outer catch.
                    try
                    {
                        adocN = proj.Networks;
                    }
                    catch
                    {
                        proj.Open();
                        adocN = proj.Networks;
                    }

                    // Projects that cannot read this point number are skipped before
                    // GetPointByNumber is tried.
                    if (!proj.IsPointReadable(PointNumber))
                        continue;

                    AeccSurveyPoint p = proj.GetPointByNumber(PointNumber);
                    // The point's control flag decides whether each network's control points or
                    // its non-control points are searched, so only one collection is scanned per
                    // network.
                    bool IsControlPoint = p.IsControlPoint;

                    foreach (AeccSurveyNetwork thisSurveyNetwork in adocN)
                    {

                        if (IsControlPoint)
                        {
                            AeccSurveyControlPoints controlPoints = thisSurveyNetwork.ControlPoints;
                            foreach (IAeccSurveyControlPoint control in (IAeccSurveyControlPoints)(controlPoints))
                            {
                                if (PointNumber == control.PointNumber)
                                {
                                    // The first match, in project order and then network order, is
                                    // returned as its COM interface.
                                    return control;
                                }
                            }
                        }
                        else
                        {
                            AeccSurveyNonControlPoints nonControlPoints = thisSurveyNetwork.NonControlPoints;
                            foreach (IAeccSurveyNonControlPoint nonControl in (IAeccSurveyNonControlPoints)(nonControlPoints))
                            {
                                if (PointNumber == nonControl.PointNumber)
                                {
                                    return nonControl;
                                }
                            }

                        }
                    }
                }
            }
            catch
            {
                // Any failure during the search prints a bare error and returns null.
                m_edit.WriteMessage("\nError: ");
                return null;
            }


            // Reached when no network holds the number; thisSurveyPoint is never assigned, so the
            // result is null.
            return thisSurveyPoint;

        }
    }
}
