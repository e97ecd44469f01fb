/*
 * Exposes three AutoLISP functions on a partial class. One reports whether a given assembly name
 * is in the loaded-assembly list, one returns that list to LISP as strings, and one stores a
 * folder path in an Xrecord inside a named dictionary of a drawing file on disk. The first two
 * both use GetLoadedAssemblies. The third reads the drawing into a side database, writes the value
 * in a transaction, commits, then saves over the same file, with errPhase recording the current
 * stage so the catch can report which step failed.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace VellaVo.ACADTools
{
    public partial class SMSetup
    {
        [LispFunction("smIsCivil3d")]
        public bool smIsCivil3d(ResultBuffer resBuf)
        {
            bool rslt = false;
            System.Collections.Generic.List<string> arms = SMSetup.GetLoadedAssemblies();
            // List.Contains compares exactly, so a match requires the list to hold this name in
            // upper case.
            rslt = arms.Contains("AeccDbMgd.dll".ToUpper());
            return rslt;
        }

        [LispFunction("smListAssemblies")]
        public ResultBuffer smListAssemblies(ResultBuffer resBuf)
        {
            System.Collections.Generic.List<string> arms = SMSetup.GetLoadedAssemblies();
            ResultBuffer rslt = new ResultBuffer();
            // Each name becomes a Text TypedValue, so LISP receives a list of strings in list
            // order.
            foreach (string arm in arms) rslt.Add(new TypedValue((int)LispDataType.Text, arm));
            return rslt;
        }

        [LispFunction("smSetSurveyWorkingFolder")]
        public bool smSetSurveyWorkingFolder(ResultBuffer resBuf)
        {
            Document dwg = Application.DocumentManager.MdiActiveDocument;
            Editor ed = dwg.Editor;
            ResultBuffer rlst = new ResultBuffer();
            string fn = "";
            if (resBuf == null)
            {
                ed.WriteMessage("\nError: too few arguments: filename, survey working folder ");
                return false;
            }
            Array resVs = resBuf.AsArray();
            // Exactly two arguments are accepted, in the order file path, then folder.
            if (resVs.Length < 2)
            {
                ed.WriteMessage("\nError: too few arguments: filename, survey working folder ");
                return false;
            }
            if (2 < resVs.Length)
            {
                ed.WriteMessage("\nError: too many arguments: filename, survey working folder ");
                return false;
            }
            TypedValue[] resVals = resBuf.AsArray();
            // Both arguments must be LISP strings, and this is checked before the drawing file is
            // touched.
            for (int i = 0; i < 2; i++) { if (resVals[i].TypeCode != (int)LispDataType.Text) { ed.WriteMessage("\nError. All arguments are not strings: filename, survey working folder "); return false; } }
            int errPhase = 0;
            try
            {
                fn = Convert.ToString(((TypedValue)resVs.GetValue(0)).Value);
                string surveyWorkingFolder = Convert.ToString(((TypedValue)resVs.GetValue(1)).Value);

                errPhase = 0;
                const string XREC_SurveyWorkingFolder = "SurveyWorkingFolder";
                // Passing false and true means no default drawing is built and no document is
                // attached, so ReadDwgFile can fill the empty database.
                using (Database db = new Database(false, true))
                {
                    // Read the DWG into a side database
                    db.ReadDwgFile(fn, FileOpenMode.OpenForReadAndWriteNoShare, true, "");
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        errPhase = 1;
                        DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                        DBDictionary cdict;
                        try
                        {
                            // GetAt throws when the key is missing, and the catch then creates the
                            // dictionary, upgrading the named objects dictionary to write first
                            // because it was opened for read.
                            cdict = (DBDictionary)tr.GetObject(nod.GetAt(VellaVo.ACADTools.SMTools.dictioaryKeyName), OpenMode.ForWrite);
                        }
                        catch
                        {
                            nod.UpgradeOpen();
                            cdict = new DBDictionary();
                            nod.SetAt(VellaVo.ACADTools.SMTools.dictioaryKeyName, cdict);
                            tr.AddNewlyCreatedDBObject(cdict, true);
                        }
                        Xrecord xrec; // Check to see if we have an exisiting Xrecord
                        // An existing Xrecord has its data replaced; otherwise a new one is added
                        // under the key, so either way it holds one Text value.
                        try
                        {
                            xrec = (Xrecord)tr.GetObject(cdict.GetAt(XREC_SurveyWorkingFolder), OpenMode.ForWrite);
                            ResultBuffer res = new ResultBuffer(new TypedValue((int)DxfCode.Text, surveyWorkingFolder));
                            xrec.Data = res;
                        }
                        catch
                        {
                            xrec = new Xrecord();
                            ResultBuffer res = new ResultBuffer(new TypedValue((int)DxfCode.Text, surveyWorkingFolder));
                            xrec.Data = res;
                            cdict.SetAt(XREC_SurveyWorkingFolder, xrec);
                            tr.AddNewlyCreatedDBObject(xrec, true);
                        }
                        // Without Commit, disposing the transaction would roll back the new
                        // dictionary and Xrecord before the save.
                        tr.Commit();
                    }
                    errPhase = 2;
                    // CloseInput loads the remaining objects and releases the source file, so
                    // SaveAs can overwrite the same path.
                    db.CloseInput(true);
                    db.SaveAs(fn, DwgVersion.AC1021);
                }
            }
            catch (System.Exception e)
            {
                string s = e.Message;
                // A throw in ReadDwgFile leaves phase 0, one inside the transaction leaves 1, and
                // one while closing or saving leaves 2, so each case names that stage.
                switch (errPhase)
                {
                    case (0): ed.WriteMessage("\nError: Unable to read drawing file <" + fn + ">. ");
                        return false;
                    case (1): ed.WriteMessage("\nError: Unable to write the Survey Working Folder to drawing <" + fn + ">. ");
                        return false;
                    case (2): ed.WriteMessage("\nError: Unable to save drawing <" + fn + ">. ");
                        return false;
                    default: ed.WriteMessage("\nError: Writing Survey Working Folder to drawing <" + fn + ">. ");
                        return false;
                }
            }
            return true;
        }
    }
}
