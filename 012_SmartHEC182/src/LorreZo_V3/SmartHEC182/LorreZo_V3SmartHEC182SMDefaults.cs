/*
 * Locates the add-in's install folder from where smart.cui is found, then builds settings,
 * template and block paths from it. SMRootPath is the base for everything else. SMSetFile picks an
 * INI file under that folder. SMTemplatePath reads the template folder from that INI file, falling
 * back to a TEMPLATE subfolder. SMTemplateFile and SMBlock use these to resolve file and block
 * names. Each getter recomputes its value on every call and stores it in a static field.
 */
using System;
using System.Windows;
using System.IO;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;


using INITools;   // Ini file reader

namespace LorreZo
{
    public class SMDefaults
    {
        /// <summary>
        /// Cache for the last computed root. The getter overwrites it on every call and never reads
        /// it.
        /// </summary>
        private static string smRootPath = "";
        /// <summary>
        /// These initializers call the SMRootPath getter during type initialization, so the first
        /// use of the class already needs a working database and runs FindFile. The getters below
        /// replace both values.
        /// </summary>
        private static string smSetFile = SMRootPath + "RACSETUP.INI";
        private static string smTemplatePath = SMRootPath + "TEMPLATE";

        /// <summary>
        /// Resolves the root as the directory of the smart.cui that AutoCAD's file search finds,
        /// with a trailing backslash. Every other path here is formed by plain concatenation onto
        /// this value.
        /// </summary>
        public static string SMRootPath
        {
            get
            {
                Database dwg = HostApplicationServices.WorkingDatabase;
                string path = HostApplicationServices.Current.FindFile("smart.cui", dwg, FindFileHint.Default);
                string strPath = Path.GetDirectoryName(path) + "\\";
                return smRootPath = strPath;
            }
        }

        /// <summary>
        /// Prefers the file inside the named template's folder and falls back to the Default
        /// template folder. For example, with the template folder C:\S\TEMPLATE, the template name
        /// "Metric" and "a.dwt", it returns C:\S\TEMPLATE\Metric\a.dwt if that file exists,
        /// otherwise C:\S\TEMPLATE\Default\a.dwt, without checking that the fallback exists.
        /// </summary>
        public static string SMTemplateFile(string fileName)
        {
            string template = SMTools.SMGetDwg("Template", "Default");
            string templatePath = SMTemplatePath;

            if (File.Exists(templatePath + "\\" + template + "\\" + fileName))
            {
                return templatePath + "\\" + template + "\\" + fileName;
            }
            else
            {
                return templatePath + "\\Default\\" + fileName;
            }
        }

        /// <summary>
        /// Turns a block file name into the name or path, without the .dwg extension, under which
        /// the block should be inserted. A block already defined in the drawing wins and is
        /// returned as its bare name. The result is the input reduced to its bare name when no
        /// candidate file exists.
        /// </summary>
        public static string SMBlock(string fileName)
        {
            Editor ed;
            
            Database dwg = HostApplicationServices.WorkingDatabase;
            // The transaction is only used to read the block table. It is never committed and is
            // disposed in the finally block.
            Transaction trans = dwg.TransactionManager.StartTransaction();
            ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            BlockTable bt = (BlockTable)trans.GetObject(dwg.BlockTableId, OpenMode.ForWrite);
           
                        string noext = Path.GetFileNameWithoutExtension(fileName);
                        // For a name without a directory, such as "valve.dwg", GetDirectoryName
                        // gives "", so this yields "\\". The next line clears that so the relative
                        // candidate becomes just "valve".
                        string strRelPath = Path.GetDirectoryName(fileName) + "\\";

                        if (strRelPath == "\\") { strRelPath = ""; }

                        string strPath = "";

                        try
                        {
                            if (bt.Has(noext))
                            {
                                fileName = noext;
                            }
                            else
                            {
                                try
                                {
                                    // AutoCAD's support-path search. Any failure leaves strPath
                                    // empty, and File.Exists("") is false, so the last search-path
                                    // candidate is then skipped.
                                    strPath = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.FindFile(noext + ".dwg", dwg, Autodesk.AutoCAD.DatabaseServices.FindFileHint.Default);
                                }
                                catch
                                {
                                    strPath = "";
                                }

                                 string templatePath = SMTemplatePath;
                               
                                // With no template folder, the search order is the SYM folder
                                // under the root, then the folder given in the input name, then
                                // the AutoCAD search-path hit.
                                if (templatePath == "")
                                {
                                    if (File.Exists(SMRootPath + "SYM\\" + noext + ".dwg"))
                                    {
                                        fileName = SMRootPath + "SYM\\" + noext;
                                    }
                                    else if (File.Exists(strRelPath + noext + ".dwg"))
                                    {
                                        fileName = strRelPath + noext;
                                    }
                                    else if (File.Exists(strPath))
                                    {
                                        fileName = Path.GetDirectoryName(strPath) + "\\" + Path.GetFileNameWithoutExtension(strPath);
                                    }
                                    else
                                    {
                                        fileName = noext;
                                    }

                                }
                                else
                                {
                                    // With a template folder, the active template's folder is
                                    // tried first. An empty template name goes straight to the
                                    // root's SYM folder without checking that the file exists
                                    // there.
                                    string template = SMTools.SMGetDwg("Template", "");
                                    string dwgfile = templatePath + "\\" + template + "\\" + noext + ".dwg";

                                    if (template == "")
                                    {
                                        fileName = SMRootPath + "SYM\\" + noext;
                                    }
                                    else if (File.Exists(dwgfile))
                                    {
                                        fileName = templatePath + "\\" + template + "\\" + noext;
                                    }
                                    else if (File.Exists(SMRootPath + "SYM\\" + noext + ".dwg"))
                                    {
                                        fileName = SMRootPath + "SYM\\" + noext;
                                    }
                                    else if (File.Exists(strRelPath + noext + ".dwg"))
                                    {
                                        fileName = strRelPath + noext;
                                    }
                                    else if (File.Exists(strPath))
                                    {
                                        fileName = Path.GetDirectoryName(strPath) + "\\" + Path.GetFileNameWithoutExtension(strPath);
                                    }
                                    else
                                    {
                                        fileName = noext;
                                    }

                                }
                            }
                        }
                        finally
                        {
                            trans.Dispose();
                        }


            return fileName;
        }

        /// <summary>
        /// Prefers RACSETUP.INI in the root, then SMART.INI. If neither exists, or the existence
        /// check throws, it still returns the RACSETUP.INI path, so callers must not assume the
        /// file exists.
        /// </summary>
        public static String SMSetFile
        {
            get
            {
                string path = SMRootPath;

                string setfile = path + "RACSETUP.INI";
                string iniFile = path + "SMART.INI";
                try
                {
                    if (File.Exists(setfile))
                    {
                        smSetFile = setfile;
                    }
                    else if (File.Exists(iniFile))
                    {
                        smSetFile = iniFile;
                    }
                    else
                    {
                        smSetFile = setfile;
                    }
                }
                catch
                {
                    smSetFile = setfile;
                }

                return smSetFile;
            }
        }

        /// <summary>
        /// Reads the TemplateFdlr key of the Program section from the settings file. A non-empty
        /// value is used as it is, as an absolute folder. An empty value, a missing file or any
        /// exception gives root + "TEMPLATE". The result has no trailing backslash, so callers add
        /// "\\".
        /// </summary>
        public static String SMTemplatePath
        {
            get
            {
                string iniFile = SMSetFile;
                string val;
                try
                {
                    if (File.Exists(iniFile))
                    {
                        INIFile readIni = new INIFile(iniFile);
                        val = readIni.IniReadValue("Program", "TemplateFdlr");

                        if ("" != val)
                        {
                            smTemplatePath = val;
                        }
                        else
                        {
                            smTemplatePath = SMRootPath + "TEMPLATE";
                        }
                    }
                    else
                    {
                        val = SMRootPath + "TEMPLATE";
                        smTemplatePath = val;
                    }
                }
                catch
                {
                    val = SMRootPath + "TEMPLATE";
                    smTemplatePath = val;

                }
                return smTemplatePath;
            }
        }

        private const string smProgVers = "8.3.7";    // major, intermediate, minor
        private const string smProgHelp = "SMART";   // Help file

        private const string smCopyRght = "LorreZo, Inc.";
        private const string smProfKeyName = "FixedProfiles\\LorreZo";

        private const string smMnuGrp = "LorreZo";
        private const string smdictKeyName = "RAC_DWG_Values";

        /// <summary>
        /// Read-only accessors that expose the private constants above.
        /// </summary>
        public static string SMMnuGrp
        {
            get
            {
                return smMnuGrp;
            }
        }

        public static string SMProfKeyName
        {
            get
            {
                return smProfKeyName;
            }
        }

        public static string SMDictKeyName
        {
            get
            {
                return smdictKeyName;
            }
        }
        public static string SMProgVers
        {
            get
            {
                return smProgVers;
            }
        }

        public static string SMProgHelp
        {
            get
            {
                return smProgHelp;
            }
        }

        public static string SMCopyRght
        {
            get
            {
                return smCopyRght;
            }
        }

    }
}
