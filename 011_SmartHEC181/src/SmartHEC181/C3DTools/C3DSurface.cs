/*
 * Keeps a selected Civil 3D surface name and checks names against the surfaces and surface styles
 * in the active document. The constructor and ValidSettings load the sorted surface list. They
 * then pass the value SMTools.SMGetDwg returns for "SurfaceName" through SurfLstName, which falls
 * back to the first listed surface. WriteSettings stores the chosen name back under that key. TIN
 * and grid surfaces are read through the .NET API inside a read-only transaction, while volume
 * surfaces and the creation of TIN volume surfaces go through the COM database held by the
 * C3DTools instance. A static AutoLISP entry point builds a TIN volume surface from seven string
 * arguments and returns its handle.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Land;
using Autodesk.Civil.Land.DatabaseServices;
using Autodesk.Civil.Land.DatabaseServices.Styles;

using Autodesk.AECC.Interop.UiLand;
using Autodesk.AECC.Interop.Land;

namespace LorreZo
{
    public class C3DSurface
    {
        //------SUB INTERFACE------
        //-----------------------------------------------------------------------------------------------------------------
        //ValidSettings()
        //SurfLstName(string name)
        //property SurfName
        //property SurfLst
        //DisplayString()
        //WriteSettings()

        //------GLOBALS------
        //-----------------------------------------------------------------------------------------------------------------
        protected List<string> surfLst;
        /// <summary>
        /// Sorted names of grid and TIN volume surfaces, filled through the COM surface collection
        /// and replaced each time SMSurfValidVol runs.
        /// </summary>
        protected List<string> surfLstVol;

        /// <summary>
        /// Supplies the COM Civil 3D database; it must be set before SMGetSurfLstVol runs, since
        /// that method reads its AeccDb.
        /// </summary>
        protected C3DTools c3dObj = null;
        /// <summary>
        /// Empty until SurfLstName or the SurfName setter assigns it; after SurfLstName it names a
        /// listed surface whenever the list is non-empty.
        /// </summary>
        protected string surfName = "";

        //RESBUF VALUES
        #region Lisp ResBuf Constant Numbers
        private const Int32 RTNONE = 5000; /* result buffer type: no type given */
        private const Int32 RTREAL = 5001; /* Real number */
        private const Int32 RTPOINT = 5002; /* 2d point X and Y only */
        private const Int32 RTSHORT = 5003; /* Short integer */
        private const Int32 RTANG = 5004; /* An angle */
        /// <summary>
        /// Type code that every one of the seven arguments to SMGetTinVolumeSurf must carry.
        /// </summary>
        private const Int32 RTSTR = 5005; /* A text string */
        private const Int32 RTENAME = 5006; /* An entity name */
        private const Int32 RTPICKS = 5007; /* A pick selection set */
        private const Int32 RTORINT = 5008; /* An orientation (0 to pi) */
        private const Int32 RT3DPOINT = 5009; /* 3d point X Y & Z */
        private const Int32 RTLONG = 5010; /* Long Integer */
        private const Int32 RTVOID = 5014; /* blank symbol */
        private const Int32 RTLB = 5016; /* opening list parentheses */
        private const Int32 RTLE = 5017; /* closing list parentheses */
        private const Int32 RTDOTE = 5018; /* dot symbol */
        private const Int32 RTNIL = 5019; /* nihil NIL */
        private const Int32 RTDXF0 = 5020; /* DXF header ID (0) */
        private const Int32 RTT = 5021; /* t atom for T (LISP) */
        private const Int32 RTRESBUF = 5023; /* End of result buffer */
        private const Int32 RTMODELESS = 5027; /* Modeless dialog handling */
        #endregion Lisp ResBuf Constant Numbers

    //-----------------------------------------------------

        public C3DSurface(C3DTools c3dObjInstance)
        {
            // Assigned before the list loads, because SMGetSurfLstVol on the line after next reads
            // c3dObj.AeccDb.
            c3dObj = c3dObjInstance;

            surfLst = SMGetSurfLst();
            surfLstVol = SMGetSurfLstVol();
            //Makesure surf exists
            if (0 < surfLst.Count) SurfLstName(SMTools.SMGetDwg("SurfaceName", ""));
        }

        //------FUNCTIONS------
        //-----------------------------------------------------------------------------------------------------------------
        public virtual bool ValidSettings()
        {
            // Reloads the list so that surfaces added or removed since construction are seen; with
            // none, surfName is left as it was and false is returned.
            surfLst = SMGetSurfLst();
            if (surfLst.Count < 1) return false;

            SurfLstName(SMTools.SMGetDwg("SurfaceName", ""));

            return true;
        }

        /// <summary>
        /// Keeps the requested name only if surfLst contains it, otherwise falls back to
        /// surfLst[0], the alphabetically first surface: with list {"EG","FG"} and "XX" the result
        /// is "EG". With an empty list the requested name is kept unchecked. The match is
        /// case-sensitive, since List.Contains uses default string equality.
        /// </summary>
        public virtual void SurfLstName(string name)
        {
            surfName = name;
            //validate information
            if (0 < surfLst.Count)
                if (surfLst.Contains(surfName) == false)
                    surfName = surfLst[0];
        }

        //------PROPERTIES------
        //-----------------------------------------------------------------------------------------------------------------
        public string SurfName { get { return surfName; } set { surfName = value; } }

        /// <summary>
        /// Returns the current list instance; ValidSettings and SMSurfValid replace the field with
        /// a new list, so a reference taken earlier is not updated.
        /// </summary>
        public List<string> SurfLst { get { return surfLst; } }
        //------OTHERS------
        //-----------------------------------------------------------------------------------------------------------------
        public virtual string DisplayString()
        {
            return "\nSurface: " + SurfName;
        }

        public virtual void WriteSettings()
        {
            // Uses the same "SurfaceName" key that the constructor and ValidSettings read, so a
            // later load restores this choice.
            SMTools.SMSetDwg("SurfaceName", surfName);
        }

        /// <summary>
        /// The parameter hides the surfName field; the check also replaces the surfLst field with a
        /// fresh list as a side effect.
        /// </summary>
        public bool SMSurfValid(string surfName)
        {
            surfLst = SMGetSurfLst();
            if (surfLst.Contains(surfName) == true)
                return true;
            return false;
        }

        /// <summary>
        /// Same pattern as SMSurfValid, but against volume surfaces, and it replaces the surfLstVol
        /// field.
        /// </summary>
        public bool SMSurfValidVol(string surfName)
        {
            surfLstVol = SMGetSurfLstVol();
            if (surfLstVol.Contains(surfName) == true)
                return true;
            return false;
        }

        /// <summary>
        /// Style names are loaded on every call; nothing is cached between checks.
        /// </summary>
        public bool SMSurfStyValid(string surfStyName)
        {
            List<string> surfStyLst = SMGetSurfStyLst();
            if (surfStyLst.Contains(surfStyName) == true)
                return true;
            return false;
        }

        /// <summary>
        /// Each id is cast first to TinSurface and then to GridSurface; a failed cast throws and is
        /// swallowed. An id therefore adds its name once for each cast that succeeds, and other
        /// surface kinds are skipped.
        /// </summary>
        public List<string> SMGetSurfLst()
        {
            List<string> surfLst = new List<string>();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            CivilDocument civDoc = CivilApplication.ActiveDocument;

            ObjectIdCollection objCol = civDoc.GetSurfaceIds();

            // With no surfaces the transaction is skipped and an empty list is returned.
            if (0 < objCol.Count)
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objCol)
                    {
                        try
                        {
                            TinSurface newSurf = (TinSurface)trans.GetObject(objId, OpenMode.ForRead);
                            surfLst.Add(newSurf.Name);
                        }
                        catch
                        {
                        }
                        try
                        {
                            GridSurface newSurf = (GridSurface)trans.GetObject(objId, OpenMode.ForRead);
                            surfLst.Add(newSurf.Name);
                        }
                        catch
                        {
                        }
                    }
                    // Ends the transaction; every object was opened ForRead, so nothing is
                    // written.
                    trans.Commit();
                }

            // Sorting makes surfLst[0], the fallback in SurfLstName, the alphabetically first
            // name.
            surfLst.Sort();

            return surfLst;
        }

        /// <summary>
        /// Walks the COM surface collection rather than the .NET API and keeps only grid and TIN
        /// volume surfaces.
        /// </summary>
        public List<string> SMGetSurfLstVol()
        {
            List<string> surfLst = new List<string>();

            IAeccSurface surfObj;
            foreach (IAeccSurface tmpSurf in c3dObj.AeccDb.Surfaces)
            {
                surfObj = tmpSurf;
                if (surfObj.Type == AeccSurfaceType.aeccGridVolumeSurface || surfObj.Type == AeccSurfaceType.aeccTinVolumeSurface)
                    surfLst.Add(surfObj.Name);
            }

            surfLst.Sort();

            return surfLst;
        }

        /// <summary>
        /// Same transaction pattern as SMGetSurfLst; an entry that fails to open as a SurfaceStyle
        /// is skipped.
        /// </summary>
        public List<string> SMGetSurfStyLst()
        {
            List<string> surfStyLst = new List<string>();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            CivilDocument civDoc = CivilApplication.ActiveDocument;
            StylesRoot styles = civDoc.Styles;
            SurfaceStyleCollection surfStyles = styles.SurfaceStyles;

            if (0 < surfStyles.Count)
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in surfStyles)
                    {
                        try
                        {
                            SurfaceStyle surfStyle = (SurfaceStyle)trans.GetObject(objId, OpenMode.ForRead);
                            surfStyLst.Add(surfStyle.Name);
                        }
                        catch
                        {
                        }
                    }
                    trans.Commit();
                }

            surfStyLst.Sort();

            return surfStyLst;
        }

        //------LISP FUNCTION DEFINITIONS ------
        //-----------------------------------------------------------------------------------------------------------------
        [LispFunctionAttribute("SMGetSurfTinVolume")]
        public static object SMGetTinVolumeSurf(ResultBuffer resbuf)
        {
            // Registered as the AutoLISP function SMGetSurfTinVolume. It returns the new surface's
            // handle as a string, or null (nil in Lisp) when the arguments are wrong or creation
            // fails.
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer resultBuf = new ResultBuffer();

            object tin_handle_string = null;

            // A Lisp call with no arguments arrives as a null buffer.
            if (resbuf == null)
            {
                editor.WriteMessage("\n; error too few arguments: baseSurfure, comparisonSurfure, baseLayer, layer, name, description, style ");
                return null;
            }

            Array resArray = resbuf.AsArray();
            // Exactly seven items are required; a call with more than seven gets the same message.
            if (resArray.Length != 7)
            {
                editor.WriteMessage("\n; error too few arguments: baseSurfure, comparisonSurfure, baseLayer, layer, name, description, style ");
                return tin_handle_string;
            }

            TypedValue[] values = resbuf.AsArray();
            // Runs after the count check, so indexes 0 to 6 exist.
            for (int i = 0; i < 7; i++)
            {
                //all arguments must be strings
                if (values[i].TypeCode != RTSTR)
                {
                    editor.WriteMessage("\nInvalid argument. All arguments at strings. ");
                    return tin_handle_string;
                }
            }

            try
            {
                // The static method has no instance, so each call builds its own C3DTools;
                // constructing C3DSurface also loads both surface lists.
                C3DTools c3dObj = new C3DTools();
                C3DSurface c3dSurf = new C3DSurface(c3dObj);


                string baseSurfaceName = Convert.ToString(((TypedValue)resArray.GetValue(0)).Value);
                string compSurfaceName = Convert.ToString(((TypedValue)resArray.GetValue(1)).Value);
                string baseLayer = Convert.ToString(((TypedValue)resArray.GetValue(2)).Value);
                string layer = Convert.ToString(((TypedValue)resArray.GetValue(3)).Value);
                string name = Convert.ToString(((TypedValue)resArray.GetValue(4)).Value);
                string description = Convert.ToString(((TypedValue)resArray.GetValue(5)).Value);
                string style = Convert.ToString(((TypedValue)resArray.GetValue(6)).Value);

                // An unknown style is replaced by "Standard" when that style exists, otherwise by
                // the first sorted style, and the warning names both styles.
                if(!c3dSurf.SMSurfStyValid(style))
                {
                    string styleRequested = style;
                    List<string> surfStyLst = c3dSurf.SMGetSurfStyLst();
                    if (surfStyLst.Contains("Standard") == true)
                        style = "Standard";
                    else
                        style = surfStyLst[0];
                    editor.WriteMessage("\nWarning: Surface style " + styleRequested + " not found. Setting style to " + style + ". ");
                }

                // Surfaces are looked up by name in the COM collection; any exception from here
                // through AddTinVolumeSurface is handled by the catch below.
                IAeccSurface baseSurface = c3dObj.AeccDb.Surfaces[baseSurfaceName];
                IAeccSurface compSurface = c3dObj.AeccDb.Surfaces[compSurfaceName];


                AeccTinVolumeCreationData aeccTinVolSurfParams = new AeccTinVolumeCreationDataClass();
                aeccTinVolSurfParams.BaseLayer = baseLayer;
                aeccTinVolSurfParams.BaseSurface = baseSurface;
                aeccTinVolSurfParams.ComparisonSurface = compSurface;
                aeccTinVolSurfParams.Layer = layer;
                aeccTinVolSurfParams.Name = name;
                aeccTinVolSurfParams.Description = description;
                aeccTinVolSurfParams.Style = style;

                IAeccTinVolumeSurface aeccTinVolSurf = c3dObj.AeccDb.Surfaces.AddTinVolumeSurface(aeccTinVolSurfParams);

                // The handle string is the value handed back to Lisp.
                string tin_handle = aeccTinVolSurf.Handle;
                tin_handle_string = (object)tin_handle;
            }
            catch
            {
                // Every failure in the try block ends here: a bare error message is printed and
                // null is returned.
                editor.WriteMessage("\nError: ");

                tin_handle_string = null;
            }
            finally
            {
            }

            return tin_handle_string;
        }
    }
}
