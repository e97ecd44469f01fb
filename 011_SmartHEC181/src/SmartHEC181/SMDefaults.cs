/*
 * Finds the program's folders and files from where AutoCAD's file search locates smart.cui, and
 * exposes fixed program constants. SMRootPath is computed anew on each read. SMSetFile,
 * SMTemplatePath, SMTemplateFile and SMBlock build on it: the settings INI chosen by SMSetFile
 * supplies the template folder, and the drawing's "Template" value picks a subfolder inside it.
 * SMBlock turns a block file name into either a block already defined in the drawing or a path
 * found by an ordered search. The static fields hold the last computed paths, but every getter
 * recomputes them.
 */
using System.IO;

using Autodesk.AutoCAD.DatabaseServices;

namespace LorreZo
{
    public class SMDefaults
    {
        private static string smRootPath = "";
        /// <summary>
        /// These initializers call the SMRootPath getter, so the class's first use needs AutoCAD's
        /// working database; both fields are later overwritten by their getters.
        /// </summary>
        private static string smSetFile = SMRootPath + "RACSETUP.INI";
        private static string smTemplatePath = SMRootPath + "TEMPLATE";

        private const string smProgVers = "8.3.7";
        private const string smProgHelp = "SMART";
        private const string smCopyRght = "LorreZo, Inc.";

        private const string smProfKeyName = "FixedProfiles\\LorreZo";
        private const string smdictKeyName = "RAC_DWG_Values";
        private const string smMnuGrp = "LorreZo";

        public static string SMRootPath
        {
            get
            {
                Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                string tmpPath = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.FindFile("smart.cui", 
                                                                                                            db,
                                                                                                            Autodesk.AutoCAD.DatabaseServices.FindFileHint.Default);
                // Example: a find result of <dir>\smart.cui gives <dir>\, with the trailing
                // backslash that callers append file names to directly.
                string newPath = Path.GetDirectoryName(tmpPath) + @"\";

                return smRootPath = newPath;
            }
        }

        public static string SMTemplateFile(string fileName)
        {
            // The drawing's "Template" value, default "Default", names the subfolder.
            string tmpltName = SMTools.SMGetDwg("Template", "Default");
            string tmpltPath = SMTemplatePath;

            // If the file is not in that subfolder, the Default subfolder path is returned without
            // checking that the file exists there.
            if (File.Exists(tmpltPath + @"\" + tmpltName + @"\" + fileName))
                return tmpltPath + @"\" + tmpltName + @"\" + fileName;

            return tmpltPath + @"\Default\" + fileName;
        }

        public static string SMBlock(string fileName)
        {
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            // Opened only to read the block table; it is disposed in the finally below without a
            // commit.
            Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor editor = doc.Editor;

            Autodesk.AutoCAD.DatabaseServices.BlockTable bt;
            bt = (BlockTable)trans.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

            // Example: "valve.dwg" gives the name "valve" and directory "", which becomes "\" and
            // is reset to empty, so later concatenation yields a bare relative name.
            string blockNameNew = Path.GetFileNameWithoutExtension(fileName);
            string blockPathNew = Path.GetDirectoryName(fileName) + @"\";
            if (blockPathNew == @"\") blockPathNew = "";
            string blockPathDef = "";

            try
            {
                string templatePath, blockName, blockPath, blockFullName;
                // A block already defined in the drawing wins: its bare name is returned and no
                // file is searched.
                if (bt.Has(blockNameNew))
                {
                    fileName = blockNameNew;
                }
                else
                {
                    try
                    {
                        // Result of AutoCAD's support-path search; a failure leaves it empty, and
                        // File.Exists("") is false, so that candidate is then skipped.
                        blockPathDef = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.FindFile(blockNameNew + ".dwg", 
                                                                                                db, 
                                                                                                Autodesk.AutoCAD.DatabaseServices.FindFileHint.Default);
                    }
                    catch
                    {
                        blockPathDef = "";
                    }

                    bool bFileFound = false;
                    templatePath = SMTemplatePath;
                    //this function is also called to compare symbol names. this does not require the actuall sm symbols block file
                    if (templatePath == "")
                    {
                        //trying to keep file search as is for compatibility with other functions
                        if (File.Exists(SMRootPath + @"SYM\" + blockNameNew + ".dwg"))
                        {
                            fileName = SMRootPath + @"SYM\" + blockNameNew;
                        }
                        else if (File.Exists(blockPathNew + blockNameNew + ".dwg"))
                        {
                            fileName = blockPathNew + blockNameNew;
                        }
                        else if (File.Exists(blockPathDef))
                        {
                            fileName = Path.GetDirectoryName(blockPathDef) + @"\" + Path.GetFileNameWithoutExtension(blockPathDef);
                        }
                        else
                            fileName = blockNameNew;
                    }
                    else
                    {
                        // Search order in this branch: the template subfolder named by the
                        // drawing's "Template" value, then the root SYM folder, the caller's
                        // folder, the support-path hit and the bare name. An empty template name
                        // goes straight to the SYM path without checking that the file exists.
                        blockName = SMTools.SMGetDwg("Template", "");
                        blockPath = templatePath + @"\" + blockName + @"\" + blockNameNew + ".dwg";
                        blockFullName = templatePath + @"\" + blockName + @"\" + blockNameNew;

                        if (blockName == "")
                        {
                            fileName = SMRootPath + @"SYM\" + blockNameNew;
                            bFileFound = true;
                        }
                        else if (File.Exists(blockPath))
                        {
                            fileName = blockFullName;
                            bFileFound = true;
                        }

                        if (!bFileFound)
                        {
                            blockPath = SMRootPath + @"SYM\" + blockNameNew + ".dwg";
                            blockFullName = SMRootPath + @"SYM\" + blockNameNew;
                            if (File.Exists(blockPath))
                            {
                                fileName = blockFullName;
                                bFileFound = true;
                            }

                            if (!bFileFound)
                            {
                                blockPath = blockPathNew + blockNameNew + ".dwg";
                                blockFullName = blockPathNew + blockNameNew;
                                if (File.Exists(blockPath))
                                {
                                    fileName = blockFullName;
                                    bFileFound = true;
                                }

                                if (!bFileFound)
                                {
                                    blockPath = blockPathDef;
                                    if (File.Exists(blockPath))
                                    {
                                        blockFullName = Path.GetDirectoryName(blockPathDef) + @"\" + Path.GetFileNameWithoutExtension(blockPathDef);
                                        fileName = blockFullName;
                                        bFileFound = true;
                                    }

                                    if (!bFileFound)
                                        fileName = blockNameNew;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                trans.Dispose();
            }

            // Paths are returned without the .dwg extension; the result is a found path, an
            // existing block name or the bare name.
            return fileName;
        }

        public static string SMSetFile
        {
            get
            {
                // RACSETUP.INI is preferred over SMART.INI, and the RACSETUP.INI path is returned
                // even when neither file exists, so callers must check existence themselves.
                string sRacsetup = SMRootPath + @"RACSETUP.INI";
                string sSMART = SMRootPath + @"SMART.INI";

                try
                {
                    if (File.Exists(sRacsetup))
                    {
                        smSetFile = sRacsetup;
                    }
                    else if (File.Exists(sSMART))
                    {
                        smSetFile = sSMART;
                    }
                    else
                        smSetFile = sRacsetup;
                }
                catch
                {
                    smSetFile = sRacsetup;
                }

                return smSetFile;
            }
        }

        public static string SMTemplatePath
        {
            get
            {
                string sSetFile = SMSetFile;

                try
                {
                    if (File.Exists(sSetFile))
                    {
                        INITools.INIFile smtemplatefile = new INITools.INIFile(sSetFile);
                        // Reads key TemplateFdlr in section Program; an empty result, which
                        // IniReadValue also gives for a missing key, falls back to the root
                        // TEMPLATE folder.
                        string strValue = smtemplatefile.IniReadValue("Program", "TemplateFdlr");
                        if ("" != strValue)
                        {
                            smTemplatePath = strValue;
                        }
                        else
                        {
                            smTemplatePath = SMRootPath + @"TEMPLATE";
                        }
                    }
                    else
                    {
                        string strValue = SMRootPath + @"TEMPLATE";
                        smTemplatePath = strValue;
                    }
                }
                catch
                {
                    // Any exception while reading the settings file falls back to the same root
                    // TEMPLATE folder.
                    string strValue = SMRootPath + @"TEMPLATE";
                    smTemplatePath = strValue;
                }
                return smTemplatePath;
            }
        }

        /// <summary>
        /// Read-only accessors for the constants declared above; each returns the same value on
        /// every call.
        /// </summary>
        public static string SMMnuGrp
        {
            get { return smMnuGrp; }
        }

        public static string SMProfKeyName
        {
            get { return smProfKeyName; }
        }

        public static string SMDictKeyName
        {
            get { return smdictKeyName; }
        }

        public static string SMProgVers
        {
            get { return smProgVers; }
        }

        public static string SMProgHelp
        {
            get { return smProgHelp; }
        }

        public static string SMCopyRght
        {
            get { return smCopyRght; }
        }

    }
}
